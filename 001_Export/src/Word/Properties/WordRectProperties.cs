/*
 * Serializes a shape's properties into a Word drawing-shape properties element. The order is
 * position first, then preset geometry, then an optional fill chosen by the integer FillType, then
 * an outline whose width and color come from the stroke settings. Line and oval properties inherit
 * this unchanged and differ only in preset.
 */
using System;
using System.Drawing;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using Shape = DocumentFormat.OpenXml.Drawing.Shape;
using ShapeProperties = DocumentFormat.OpenXml.Office2010.Word.DrawingShape.ShapeProperties;

namespace evrilix.ListLabel.Export.Word.Properties
{
    public class WordRectProperties : WordPropertiesBase
    {
        public int FillType { get; set; }

        public WordRectProperties()
        {
            ShapeType = new PresetGeometry() { Preset = ShapeTypeValues.Rectangle };
        }

        public override OpenXmlElement Serialize()
        {
            ShapeProperties spPr = new ShapeProperties()
            {
                BlackWhiteMode = BlackWhiteModeValues.Auto
            };

            spPr.Append(Position.Serialize());
            ShapeType.Append(new AdjustValueList());

            spPr.Append(ShapeType);

            // 1 selects solid, 2 a vertical gradient and 3 a horizontal gradient; any other value,
            // including the default 0, appends no fill element.
            if (FillType == 1)
            {
                spPr.Append(PropertyFill.CreateFill(FillTypeValues.Solid));
            }
            else if (FillType == 2)
            {
                spPr.Append(PropertyFill.CreateFill(FillTypeValues.GradientVertical));
            }
            else if (FillType == 3)
            { 
                spPr.Append(PropertyFill.CreateFill(FillTypeValues.GradientHorizontal));
            }

            // Convert.ToInt32 rounds to the nearest integer with ties to even, so the default 0.75
            // gives width 1 and 2.5 gives 2.
            Outline lineProperties = new Outline()
            {
                Width = Convert.ToInt32(StrokeWeight),
                CapType = LineCapValues.Square,
                CompoundLineType = CompoundLineValues.Single,
            };

            // A positive weight draws the outline in StrokeColor; zero or a negative weight writes
            // an explicit no-fill outline.
            if (StrokeWeight > 0)
            {

                SolidFill solidFill = new SolidFill();
                RgbColorModelHex strokeColor = new RgbColorModelHex()
                {
                    Val = StrokeColor.ToString(false)
                };

                solidFill.Append(strokeColor);
                lineProperties.Append(solidFill);
            }
            else
            {
                NoFill noFill = new NoFill();
                lineProperties.Append(noFill);
            }

            // 800000 is 800% in thousandths of a percent; the miter goes after the fill, as the
            // outline schema orders it.
            lineProperties.Append(new Miter()
            {
                Limit = 800000
            });

            spPr.Append(lineProperties);

            return spPr;
        }
    }
}
