/*
 * Holds four cell margins in millimetres and turns them into a Word table-cell margin element
 * whose widths are given in dxa. Values arrive through the properties or through Set, and
 * Serialize reads the fields at call time, so it reflects whatever was stored last. Each call
 * builds a fresh element, and all four sides are always written, zeros included.
 */
using evrilix.ListLabel.Export.Word;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.Word.Properties
{
    public sealed class WordPropertyCellMargin : IWordProperty
    {
        /// <summary>
        /// Margins start at zero, so an instance serialized without any setter or Set call still
        /// yields four zero-width margins.
        /// </summary>
        private double _marginLeft = 0;
        private double _marginBottom = 0;
        private double _marginRight = 0;
        private double _marginTop = 0;

        /// <summary>
        /// The top cell margin in millimeter
        /// </summary>
        public double MarginTop
        {
            get { return _marginTop; }
            set { _marginTop = value; }
        }

        /// <summary>
        /// The bottom cell margin in millimeter
        /// </summary>
        public double MarginBottom
        {
            get { return _marginBottom; }
            set { _marginBottom = value; }
        }

        /// <summary>
        /// The left cell margin in millimeter
        /// </summary>
        public double MarginLeft
        {
            get { return _marginLeft; }
            set { _marginLeft = value; }
        }

        /// <summary>
        /// The right cell margin in millimeter
        /// </summary>
        public double MarginRight
        {
            get { return _marginRight; }
            set { _marginRight = value; }
        }

        public uint PageNumber { get; set; }

        /// <summary>
        /// Initializes a new instance of PropertyCellMargin
        /// </summary>
        public WordPropertyCellMargin()
        {
        }

        /// <summary>
        /// Sets the cell margins in millimeter
        /// </summary>
        /// <param name="marginLeft">the left margin</param>
        /// <param name="marginBottom">the bottom margin</param>
        /// <param name="marginRight">the right margin</param>
        /// <param name="marginTop">the top margin</param>
        public void Set(double marginLeft, double marginBottom, double marginRight, double marginTop)
        {
            // Set takes its arguments in the order left, bottom, right, top, which differs from
            // the serialization order, so callers passing values positionally must follow this
            // parameter order.
            this._marginLeft = marginLeft;
            this._marginRight = marginRight;
            this._marginBottom = marginBottom;
            this._marginTop = marginTop;
        }

        /// <summary>
        /// Each side is converted from millimetres to dxa (twentieths of a point) and passed
        /// through the rounding helper before being stored as a string width; this method makes no
        /// range check on the millimetre values it reads.
        /// </summary>
        public OpenXmlElement Serialize()
        {
            TableCellMargin tcMargin = new TableCellMargin();

            TopMargin topMargin = new TopMargin
            {
                Width = StringValue.FromString(UnitConverter.RoundValueAndSetCorrectDecimalDelimiter
                    (UnitConverter.MillimeterToDxa(this._marginTop))),
                Type = TableWidthUnitValues.Dxa
            };

            LeftMargin leftMargin = new LeftMargin
            {
                Width = StringValue.FromString(UnitConverter.RoundValueAndSetCorrectDecimalDelimiter
                    (UnitConverter.MillimeterToDxa(this._marginLeft))),
                Type = TableWidthUnitValues.Dxa
            };

            BottomMargin bottomMargin = new BottomMargin
            {
                Width = StringValue.FromString(UnitConverter.RoundValueAndSetCorrectDecimalDelimiter
                    (UnitConverter.MillimeterToDxa(this._marginBottom))),
                Type = TableWidthUnitValues.Dxa
            };

            RightMargin rightMargin = new RightMargin
            {
                Width = StringValue.FromString(UnitConverter.RoundValueAndSetCorrectDecimalDelimiter
                    (UnitConverter.MillimeterToDxa(this._marginRight))),
                Type = TableWidthUnitValues.Dxa
            };

            // The append order top, left, bottom, right matches the child sequence the
            // WordprocessingML schema expects inside a cell margin element, so reordering these
            // lines can make the element invalid against the schema.
            tcMargin.Append(topMargin);
            tcMargin.Append(leftMargin);
            tcMargin.Append(bottomMargin);
            tcMargin.Append(rightMargin);

            return tcMargin;
        }
    }
}
