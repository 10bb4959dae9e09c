/*
 * Holds the four sides of a table cell border and writes them as DrawingML line properties. Each
 * side is a Border carrying color, style and size. The constructor gives all four sides the same
 * color and size, and callers may replace sides through the properties. Serialize appends one line
 * element per side whose Size is above zero, in the order left, right, top, bottom. Each line has
 * a solid fill in that side's color, a solid dash, round joins and no line ends.
 */
using DocumentFormat.OpenXml;
using D = DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.PowerPoint.Properties
{
    public class PowerPointPropertyBorder
    {
        private Border _borderLeft;
        public Border BorderLeft
        {
            get { return _borderLeft; }
            set { _borderLeft = value; }
        }
        private Border _borderRight;
        public Border BorderRight
        {
            get { return _borderRight; }
            set { _borderRight = value; }
        }
        private Border _borderTop;
        public Border BorderTop
        {
            get { return _borderTop; }
            set { _borderTop = value; }
        }
        private Border _borderBottom;
        public Border BorderBottom
        {
            get { return _borderBottom; }
            set { _borderBottom = value; }
        }

        /// <summary>
        /// All sides start with the Nil style, but Serialize never reads the style. Any side whose
        /// size is above zero is drawn, so a nonzero size here draws all four sides until a side is
        /// replaced.
        /// </summary>
        public PowerPointPropertyBorder(HexColor borderColor, uint size)
        {
            _borderLeft = new Border(borderColor, BorderValues.Nil, size);
            _borderBottom = new Border(borderColor, BorderValues.Nil, size);
            _borderRight = new Border(borderColor, BorderValues.Nil, size);
            _borderTop = new Border(borderColor, BorderValues.Nil, size);
        }

        /// <summary>
        /// Appends to the given element, so the caller controls placement. Left, right, top, bottom
        /// is the sequence the table-cell-properties schema expects, and anything the caller
        /// appends afterwards follows them. Each side is read without a null check, so none may be
        /// set to null.
        /// </summary>
        public void Serialize(OpenXmlElement element)
        {
            // A zero size leaves the side out entirely rather than writing a zero-width line.
            if (_borderLeft.Size > 0)
            {
                // Size is written unchanged as the line width. Convert.ToInt32 throws
                // OverflowException if it exceeds Int32.MaxValue.
                var leftBorder = new
                    D.LeftBorderLineProperties()
                {
                    Width = System.Convert.ToInt32(_borderLeft.Size),
                    CapType = D.LineCapValues.Flat,
                    CompoundLineType = D.CompoundLineValues.Single,
                    Alignment = D.PenAlignmentValues.Center
                };

                var leftSolidFill = new D.SolidFill();
                // The fill uses this side's own color, so sides may differ in color even though
                // the constructor starts them equal.
                var leftRgbModelHex = new D.RgbColorModelHex() { Val = _borderLeft.Color.ToString(false) };

                leftSolidFill.Append(leftRgbModelHex);
                leftBorder.Append(leftSolidFill);
                // Children follow the line schema order: fill, dash, join, then head and tail
                // ends. Both ends are set to None, so no arrowheads are drawn.
                leftBorder.Append(new D.PresetDash() { Val = D.PresetLineDashValues.Solid });
                leftBorder.Append(new D.Round());
                leftBorder.Append(new D.HeadEnd() { Type = D.LineEndValues.None, Width = D.LineEndWidthValues.Medium, Length = D.LineEndLengthValues.Medium });
                leftBorder.Append(new D.TailEnd() { Type = D.LineEndValues.None, Width = D.LineEndWidthValues.Medium, Length = D.LineEndLengthValues.Medium });

                element.Append(leftBorder);
            }

            // Same construction as the left side, using the right side's size and color.
            if (_borderRight.Size > 0)
            {
                var rightBorder = new
                    D.RightBorderLineProperties()
                {
                    Width = System.Convert.ToInt32(_borderRight.Size),
                    CapType = D.LineCapValues.Flat,
                    CompoundLineType = D.CompoundLineValues.Single,
                    Alignment = D.PenAlignmentValues.Center
                };

                var rightSolidFill = new D.SolidFill();
                var rightRgbModelHex = new D.RgbColorModelHex() { Val = _borderRight.Color.ToString(false) };

                rightSolidFill.Append(rightRgbModelHex);
                rightBorder.Append(rightSolidFill);
                rightBorder.Append(new D.PresetDash() { Val = D.PresetLineDashValues.Solid });
                rightBorder.Append(new D.Round());
                rightBorder.Append(new D.HeadEnd() { Type = D.LineEndValues.None, Width = D.LineEndWidthValues.Medium, Length = D.LineEndLengthValues.Medium });
                rightBorder.Append(new D.TailEnd() { Type = D.LineEndValues.None, Width = D.LineEndWidthValues.Medium, Length = D.LineEndLengthValues.Medium });

                element.Append(rightBorder);
            }

            // Same construction again for the top side.
            if (_borderTop.Size > 0)
            {
                var topBorder = new
                    D.TopBorderLineProperties()
                {
                    Width = System.Convert.ToInt32(_borderTop.Size),
                    CapType = D.LineCapValues.Flat,
                    CompoundLineType = D.CompoundLineValues.Single,
                    Alignment = D.PenAlignmentValues.Center
                };

                var topSolidFill = new D.SolidFill();
                var topRgbModelHex = new D.RgbColorModelHex() { Val = _borderTop.Color.ToString(false) };

                topSolidFill.Append(topRgbModelHex);
                topBorder.Append(topSolidFill);
                topBorder.Append(new D.PresetDash() { Val = D.PresetLineDashValues.Solid });
                topBorder.Append(new D.Round());
                topBorder.Append(new D.HeadEnd() { Type = D.LineEndValues.None, Width = D.LineEndWidthValues.Medium, Length = D.LineEndLengthValues.Medium });
                topBorder.Append(new D.TailEnd() { Type = D.LineEndValues.None, Width = D.LineEndWidthValues.Medium, Length = D.LineEndLengthValues.Medium });

                element.Append(topBorder);
            }

            // The bottom line is built whether or not it is written. Only the size check below
            // decides whether it reaches the element.
            var bottomBorder = new
                D.BottomBorderLineProperties()
            {
                Width = System.Convert.ToInt32(_borderBottom.Size),
                CapType = D.LineCapValues.Flat,
                CompoundLineType = D.CompoundLineValues.Single,
                Alignment = D.PenAlignmentValues.Center
            };

            var bottomSolidFill = new D.SolidFill();
            var bottomRgbModelHex = new D.RgbColorModelHex() { Val = _borderBottom.Color.ToString(false) };

            bottomSolidFill.Append(bottomRgbModelHex);
            bottomBorder.Append(bottomSolidFill);
            bottomBorder.Append(new D.PresetDash() { Val = D.PresetLineDashValues.Solid });
            bottomBorder.Append(new D.Round());
            bottomBorder.Append(new D.HeadEnd() { Type = D.LineEndValues.None, Width = D.LineEndWidthValues.Medium, Length = D.LineEndLengthValues.Medium });
            bottomBorder.Append(new D.TailEnd() { Type = D.LineEndValues.None, Width = D.LineEndWidthValues.Medium, Length = D.LineEndLengthValues.Medium });


            if (_borderBottom.Size > 0)
                element.Append(bottomBorder);
        }
    }
}
