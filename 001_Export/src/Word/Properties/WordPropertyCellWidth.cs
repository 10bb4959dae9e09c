/*
 * Stores one cell width in millimetres and serializes it as a Word table-cell width element.
 */
using System;
using evrilix.ListLabel.Export.Word;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.Word.Properties
{
    public sealed class WordPropertyCellWidth
    {
        private double _cellWidth;

        /// <summary>
        /// The default cell width in millimetre
        /// </summary>
        public double CellWidth
        {
            get { return _cellWidth; }
            set { _cellWidth = value; }
        }

        public uint PageNumber { get; set; }

        /// <summary>
        /// Initializes a new instance of PropertyCellWidth
        /// </summary>
        public WordPropertyCellWidth()
        {
        }

        public OpenXmlElement Serialize()
        {
            TableCellWidth width = new TableCellWidth();
            // Exactly zero selects the Auto width type, so an unset width of 0 gives Auto, while
            // any other value, negative included, gives Dxa. The width string is still computed
            // and written in both cases.
            width.Type = _cellWidth == 0
                ? TableWidthUnitValues.Auto
                : TableWidthUnitValues.Dxa;
            width.Width = StringValue.FromString(UnitConverter.RoundValueAndSetCorrectDecimalDelimiter
                (UnitConverter.MillimeterToDxa(_cellWidth)));
            return width;
        }
    }
}
