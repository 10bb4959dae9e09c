/*
 * Builds the DrawingML fill element for a shape from one or two hex colors: either a solid fill
 * from the first color, or a two-stop linear gradient whose color order, angle and extra
 * attributes depend on whether it is horizontal or vertical. Callers pick the kind by passing a
 * FillTypeValues value to CreateFill, which dispatches to the private builders and returns the
 * element for appending to shape properties.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;

namespace evrilix.ListLabel.Export.Word.Properties
{
    public class WordPropertyFill
    {
        /// <summary>
        /// Becomes true only through the FillColor setter; constructors write the backing field
        /// directly, so a freshly built instance reports false.
        /// </summary>
        private bool _initialized;
        private HexColor _fillColor;
        /// <summary>
        /// Gets or sets the type of the fill of an element inside the Word document
        /// </summary>
        public FillTypeValues FillType { get; set; }

        /// <summary>
        /// Gets or sets the fill color of the element
        /// </summary>
        public HexColor FillColor
        {
            get
            {
                return _fillColor;
            }

            set
            {
                _initialized = true;
                _fillColor = value;
            }
        }

        /// <summary>
        /// Stores the second fill color if gradient fill
        /// </summary>
        public HexColor FillColor2 { get; set; }

        public bool Initialized
        {
            get
            {
                return _initialized;
            }
        }

        public WordPropertyFill()
            : this(HexColor.White)
        {

        }

        /// <summary>
        /// Chains to the two-color constructor with white for both colors, then overwrites the
        /// first one, so FillColor2 stays white unless the two-color constructor is used.
        /// </summary>
        public WordPropertyFill(HexColor fillColor)
            : this(HexColor.White, HexColor.White)
        {
            _fillColor = fillColor;
        }

        public WordPropertyFill(HexColor fillColor, HexColor fillColor2)
        {
            _fillColor = fillColor;
            FillColor2 = fillColor2;
        }

        /// <summary>
        /// Returns null for any value other than the three handled below, so callers receive no
        /// element for other kinds.
        /// </summary>
        public OpenXmlCompositeElement CreateFill(FillTypeValues value)
        {
            OpenXmlCompositeElement element = null;
            if (value == FillTypeValues.Solid)
            {
                element = CreateSolidFill(FillColor);
            }
            else if (value == FillTypeValues.GradientHorizontal)
            {
                element = CreateGradientFill(value, FillColor, FillColor2);
            }
            else if (value == FillTypeValues.GradientVertical)
            {
                // Vertical gradients pass the colors swapped, so the gradient starts at FillColor2
                // and ends at FillColor.
                element = CreateGradientFill(value, FillColor2, FillColor);
            }

            return element;

        }
        private SolidFill CreateSolidFill(HexColor color)
        {
            SolidFill fill = new SolidFill();
            RgbColorModelHex colCaF = new RgbColorModelHex()
            {
                Val = color.ToString(false)
            };
                
            fill.Append(colCaF);

            return fill;
        }

        private GradientFill CreateGradientFill(FillTypeValues fillType, HexColor color, HexColor color2)
        {
            GradientFill fill = null;

            // Vertical gradients additionally get no tile flip and rotate with the shape;
            // horizontal ones use a bare gradient fill.
            if (fillType == FillTypeValues.GradientHorizontal)
            {
                fill = new GradientFill();
            }
            else
            {
                fill = new GradientFill()
                {
                    Flip = TileFlipValues.None,
                    RotateWithShape = true
                };
            }

            if (fill != null)
            {
                GradientStopList gsLst = new GradientStopList();

                // Stop positions are in thousandths of a percent, so 0 is the start and 100000 the
                // end of the gradient; each stop carries one hex color.
                GradientStop gsStart = new GradientStop()
                {
                    Position = 0,
                };

                RgbColorModelHex colGSFillStart = new RgbColorModelHex()
                {
                    Val = color.ToString(false),
                };

                gsStart.Append(colGSFillStart);

                GradientStop gsEnd = new GradientStop()
                {
                    Position = 100000,
                };

                RgbColorModelHex colGSFillEnd = new RgbColorModelHex()
                {
                    Val = color2.ToString(false),
                };

                gsEnd.Append(colGSFillEnd);

                gsLst.Append(gsStart);
                gsLst.Append(gsEnd);

                LinearGradientFill linearGradientFill = null;

                // Angles are in 60000ths of a degree: 5400000 is 90 degrees for horizontal,
                // 10800000 is 180 degrees for vertical.
                if (fillType == FillTypeValues.GradientHorizontal)
                {
                    linearGradientFill = new LinearGradientFill()
                    {
                        Angle = 5400000,
                        Scaled = true,
                    };
                }
                else
                {
                    linearGradientFill = new LinearGradientFill()
                    {
                        Angle = 10800000,
                        Scaled = true,
                    };
                }
                    
                // The stop list is appended before the linear element, matching the child order
                // the schema expects.
                fill.Append(gsLst);
                fill.Append(linearGradientFill);

                // Only vertical gradients get an empty tile rectangle after the linear element.
                if (fillType == FillTypeValues.GradientVertical)
                {
                    TileRectangle tileRect = new TileRectangle();
                    fill.Append(tileRect);
                }
            }

            return fill;
        }
    }
}
