/*
 * Shape property set that defaults to a rectangle preset and builds a presentation ShapeProperties
 * element: transform, geometry, a fill chosen by the integer FillType, and an outline from the
 * stroke settings.
 */
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Presentation;
using System;
using System.Linq;

namespace evrilix.ListLabel.Export.PowerPoint.Properties
{
    public sealed class PowerPointShapeProperties : PowerPointPropertiesBase
    {
        public int FillType { get; set; }
        public PowerPointShapeProperties()
            : base()
        {
            this.ShapeType = new PresetGeometry()
            {
                Preset = ShapeTypeValues.Rectangle
            };

        }

        public DocumentFormat.OpenXml.Presentation.ShapeProperties SerializeShapeProperties()
        {
            DocumentFormat.OpenXml.Presentation.ShapeProperties p = new DocumentFormat.OpenXml.Presentation.ShapeProperties();
            

            p.Append(this.Position.Serialize());

            // ShapeType must not be null; the adjust list is added to that geometry object itself
            // before it is attached.
            this.ShapeType.Append(new AdjustValueList());
            p.Append(this.ShapeType);

            // 1 gives a solid fill, 2 a vertical gradient and 3 a horizontal one; 0, the default,
            // or any other value writes no fill element.
            if (FillType == 1)
                p.Append((SolidFill)this.PropertyFill.CreateFill(FillTypeValues.Solid));
            else if (FillType == 2)
                p.Append((GradientFill)this.PropertyFill.CreateFill(FillTypeValues.GradientVertical));
            else if (FillType == 3)
                p.Append((GradientFill)this.PropertyFill.CreateFill(FillTypeValues.GradientHorizontal));

            // The width is rounded, so the default 0.75 becomes 1; a weight of 0.4 still counts as
            // positive and gets a coloured outline of width 0.
            Outline o = new Outline() { Width = Convert.ToInt32(StrokeWeight) };
            if (StrokeWeight > 0)
            {
                SolidFill o1 = new SolidFill();
                RgbColorModelHex srgbClr3 = new RgbColorModelHex() { Val = StrokeColor.ToString(false) };
                o1.Append(srgbClr3);
                o.Append(o1);

            }
            else
            {
                // A zero or negative weight writes an outline with no fill, hiding the border.
                NoFill o1 = new NoFill();
                o.Append(o1);
            }

            p.Append(o);

            return p;
        }
    }

   


}
