using evrilix.ListLabel.Export.Word;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.Word.Properties
{
    /// <summary>
    /// Holds the four sides of a table cell border as separate objects, so each side can be changed
    /// after construction. Serialize turns them into a TableCellBorders element.
    /// </summary>
    public sealed class WordPropertyBorders
    {
        private TableCellBorders _tableCellBorders;
        private Border _borderLeft;
        private Border _borderBottom;
        private Border _borderRight;
        private Border _borderTop;

        /// <summary>
        /// The border of this table cell
        /// </summary>
        public Border BorderLeft
        {
            get { return _borderLeft; }
            set { _borderLeft = value; }
        }

        /// <summary>
        /// The border of this table cell
        /// </summary>
        public Border BorderRight
        {
            get { return _borderRight; }
            set { _borderRight = value; }
        }

        /// <summary>
        /// The border of this table cell
        /// </summary>
        public Border BorderTop
        {
            get { return _borderTop; }
            set { _borderTop = value; }
        }

        /// <summary>
        /// The border of this table cell
        /// </summary>
        public Border BorderBottom
        {
            get { return _borderBottom; }
            set { _borderBottom = value; }
        }

        public uint PageNumber { get; set; }

        /// <summary>
        /// Returns a boolean value that signalizes if any border is set in vertical direction
        /// </summary>
        /// <returns>true if a border is set otherwise false</returns>
        public bool AnyYBorderSet()
        {
            // Sizes are unsigned, so "> 0" and "!= 0" test the same thing.
            return _borderTop.Size > 0 || _borderBottom.Size != 0;
        }

        /// <summary>
        /// Returns the highest border size in vertical direction
        /// </summary>
        /// <returns>the highest border size</returns>
        public uint GetHighestYBorder()
        {
            // On a tie the bottom size is returned, which is the same value.
            if (_borderTop.Size > _borderBottom.Size)
            {
                return _borderTop.Size;
            }
            return _borderBottom.Size;
        }

        /// <summary>
        /// Returns a boolean value that signalizes if any border is set in horizontal direction
        /// </summary>
        /// <returns>true if a border is set otherwise false</returns>
        public bool AnyXBorderSet()
        {
            // As in AnyYBorderSet, both comparisons on the unsigned sizes mean "not zero".
            return _borderLeft.Size > 0 || _borderRight.Size != 0;
        }

        /// <summary>
        /// Returns the highest border size in horizontal direction
        /// </summary>
        /// <returns>the highest border size</returns>
        public uint GetHighestXBorder()
        {
            if (_borderLeft.Size > _borderRight.Size)
            {
                return _borderLeft.Size;
            }
            return _borderRight.Size;
        }

        /// <summary>
        /// Each side gets its own Border instance, so changing the color, type or size of one side
        /// leaves the other sides unchanged.
        /// </summary>
        public WordPropertyBorders(HexColor borderColor, BorderValues borderType, uint size)
        {
            _borderLeft = new Border(borderColor, borderType, size);
            _borderBottom = new Border(borderColor, borderType, size);
            _borderRight = new Border(borderColor, borderType, size);
            _borderTop = new Border(borderColor, borderType, size);
        }

        public OpenXmlElement Serialize()
        {
            // A new element is built on every call. Later changes to the sides show up in the next
            // result, but not in elements returned earlier.
            _tableCellBorders = new TableCellBorders();
            // Size is written unchanged. A WordprocessingML border size counts eighths of a point,
            // so 8 gives a 1 pt line.
            _tableCellBorders.LeftBorder = new LeftBorder()
            {
                Val = _borderLeft.Type,
                Color = _borderLeft.Color.ToString(false),
                Size = UInt32Value.FromUInt32(_borderLeft.Size)
            };
            _tableCellBorders.RightBorder = new RightBorder()
            {
                Val = _borderRight.Type,
                Color = _borderRight.Color.ToString(false),
                Size = UInt32Value.FromUInt32(_borderRight.Size)
            };
            _tableCellBorders.TopBorder = new TopBorder()
            {
                Val = _borderTop.Type,
                Color = _borderTop.Color.ToString(false),
                Size = UInt32Value.FromUInt32(_borderTop.Size)
            };
            _tableCellBorders.BottomBorder = new BottomBorder()
            {
                Val = _borderBottom.Type,
                Color = _borderBottom.Color.ToString(false),
                Size = UInt32Value.FromUInt32(_borderBottom.Size)
            };

            return _tableCellBorders;
        }
    }
}

// Border liegt im Stammnamensraum, damit auch PowerPoint- und Tabellen-Dateien ihn sehen.
namespace evrilix.ListLabel.Export
{
    /// <summary>
    /// Represents a border (outline) of a WordTable Cell
    /// </summary>
    public class Border
    {
        /// <summary>
        /// All three values come from the only constructor. The setters allow a side to be restyled
        /// later.
        /// </summary>
        private HexColor _borderColor;
        private BorderValues _borderType = BorderValues.None;
        private uint _size;

        /// <summary>
        /// Gets or sets the border color
        /// </summary>
        public HexColor Color
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        /// <summary>
        /// Gets or sets the border type
        /// </summary>
        public BorderValues Type
        {
            get { return _borderType; }
            set { _borderType = value; }
        }

        /// <summary>
        /// Gets or sets the size of the border
        /// </summary>
        public uint Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>
        /// Initializes an instance of Border
        /// </summary>
        /// <param name="borderColor">the border color</param>
        /// <param name="borderType">the border type</param>
        /// <param name="size">the border size</param>
        public Border(HexColor borderColor, BorderValues borderType, uint size)
        {
            this._borderColor = borderColor;
            this._borderType = borderType;
            this._size = size;
        }
    }
}
