/*
 * Stores one or two colours and turns them into DrawingML fill elements: a solid fill from
 * FillColor, or a two-stop linear gradient. CreateFill picks the form from the fill type and hands
 * the colour order to CreateGradientFill, which sets the stops, angle and tiling. Initialized
 * reports whether FillColor was assigned through its property; the constructors write the field
 * directly and leave it false.
 */
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;


namespace evrilix.ListLabel.Export.PowerPoint.Properties
{
    public class PowerPointPropertyFill
    {
        /// <summary>
        /// Becomes true only through the FillColor setter and is never reset.
        /// </summary>
        private bool _initialized;
        private HexColor _fillColor;
        public FillTypeValues FillType { get; set; }

        public HexColor FillColor
        {
            get { return _fillColor; }
            set { _initialized = true; _fillColor = value; }
        }

        public HexColor FillColor2 { get; set; }

        public bool Initialized
        {
            get { return _initialized; }

        }
        public PowerPointPropertyFill():this(HexColor.White)
        {

        }

        /// <summary>
        /// Both colours start white, then only the first is replaced, so FillColor2 stays white.
        /// </summary>
        public PowerPointPropertyFill(HexColor fillColor)
            : this(HexColor.White, HexColor.White)
        {
            this._fillColor = fillColor;
        }

        public PowerPointPropertyFill(HexColor fillColor, HexColor fillColor2)
        {

            this._fillColor = fillColor;
            this.FillColor2 = fillColor2;

        }

        

        /// <summary>
        /// Returns null for any fill type other than the three handled here.
        /// </summary>
        public OpenXmlCompositeElement CreateFill(FillTypeValues value)
        {
            OpenXmlCompositeElement fill = null;

            if (value == FillTypeValues.Solid)
            {
                fill = this.CreateSolidFill(this.FillColor);
            }
            else if (value == FillTypeValues.GradientHorizontal)
            {
               fill = this.CreateGradientFill(value, FillColor, FillColor2);
            }
            else if (value == FillTypeValues.GradientVertical)
            {
                // Vertical gradients pass the colours swapped, so FillColor2 sits at the start
                // stop and FillColor at the end.
                fill = this.CreateGradientFill(value, FillColor2, FillColor);
            }

            return fill;
        }

        private SolidFill CreateSolidFill(HexColor color)
        {
            SolidFill solidFill = new SolidFill();
            RgbColorModelHex srgbClr3 = new RgbColorModelHex() { Val = color.ToString(false) };

            solidFill.Append(srgbClr3);
            return solidFill;
        }


        private GradientFill CreateGradientFill(FillTypeValues fillType, HexColor color, HexColor color2)
        {
            GradientFill gradientFill = null;
            // Horizontal gradients get a bare element; vertical ones also turn off tile flipping
            // and rotate with the shape.
            if (fillType == FillTypeValues.GradientHorizontal)
                gradientFill = new GradientFill();
            else
                gradientFill = new GradientFill() { Flip = TileFlipValues.None, RotateWithShape = true };

            if (gradientFill != null)
            {
                GradientStopList gsl1 = new GradientStopList();

                // Stop positions are in thousandths of a percent: 0 is the start and 100000 is
                // 100%, the end.
                GradientStop gs1 = new GradientStop() { Position = 0 };

                RgbColorModelHex srgbClr1 = new RgbColorModelHex() { Val = color.ToString(false) };

                gs1.Append(srgbClr1);

                GradientStop gs2 = new GradientStop() { Position = 100000 };
                RgbColorModelHex srgbClr2 = new RgbColorModelHex() { Val = color2.ToString(false) };

                gs2.Append(srgbClr2);

                gsl1.Append(gs1);
                gsl1.Append(gs2);

                LinearGradientFill lgf = null;
                // Angles are in 60000ths of a degree: 5400000 is 90° for horizontal, 10800000 is
                // 180° for vertical.
                if (fillType == FillTypeValues.GradientHorizontal)
                    lgf = new LinearGradientFill() { Angle = 5400000, Scaled = true };
                else
                    lgf = new LinearGradientFill() { Angle = 10800000, Scaled = true };


                gradientFill.Append(gsl1);
                gradientFill.Append(lgf);

                // The tile rectangle follows the linear settings, keeping the schema order of stop
                // list, shade, then tile rectangle.
                if (fillType == FillTypeValues.GradientVertical)
                {
                    TileRectangle tr = new TileRectangle();
                    gradientFill.Append(tr);
                }

            }
            return gradientFill;
        }


    }
}
