using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.Word.Properties
{
    /// <summary>
    /// Represents the width of a WordTable
    /// </summary>
    public sealed class WordPropertyTableWidth
    {
        /// <summary>
        /// Stored in millimetres and converted to twips only in Serialize.
        /// </summary>
        private double _tableWidth;

        /// <summary>
        /// Gets or sets the table width in millimetre
        /// </summary>
        public double TableWidth
        {
            get { return _tableWidth; }
            set { _tableWidth = value; }
        }

        public uint PageNumber { get; set; }

        /// <summary>
        /// Initializes an instance of WordPropertyTableWidth
        /// </summary>
        public WordPropertyTableWidth()
        {
        }

        /// <summary>
        /// Serializes the WordPropertyTableWidth as an Open XML element
        /// </summary>
        /// <returns>An Open XML element</returns>
        public OpenXmlElement Serialize()
        {
            TableWidth tWidth = new TableWidth();
            // Zero means automatic width. The width attribute is still written, as "0".
            tWidth.Type = _tableWidth == 0
                ? TableWidthUnitValues.Auto
                : TableWidthUnitValues.Dxa;
            // Example: 50 mm → 141.73 pt → 2834.6 twips, rounded to 2835.
            tWidth.Width = StringValue.FromString(System.Convert.ToInt64(System.Math.Round(UnitConverter.MillimeterToDxa(_tableWidth))).ToString().Replace(',', '.'));
            return tWidth;
        }
    }
}
