using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.Word.Properties
{
    /// <summary>
    /// Background shading of a table cell.
    /// </summary>
    public sealed class WordPropertyCellColor : IWordProperty
    {
        private HexColor _color;

        public uint PageNumber { get; set; }

        /// <summary>
        /// The background color of the cell
        /// </summary>
        public HexColor Color
        {
            get
            {
                return this._color;
            }
            set
            {
                this._color = value;
            }
        }

        /// <summary>
        /// Initializes an instance of WordPropertyCellColor
        /// </summary>
        public WordPropertyCellColor()
        {
        }

        /// <summary>
        /// Serializes the WordPropertyCellColor as an open xml element
        /// </summary>
        /// <returns>An open xml element</returns>
        public OpenXmlElement Serialize()
        {
            // With no color set, no element is produced and the caller has to skip the null
            // result.
            if (this._color != null)
            {
                // The Clear pattern with an auto pattern color means only Fill shows, so the cell
                // gets a solid background.
                return new Shading()
                    {
                        Val = ShadingPatternValues.Clear,
                        Color = new StringValue("auto"),
                        Fill = new StringValue(this._color.ToString(false))
                    };
            }
            else
            {
                return null;
            }
        }
    }
}
