/*
 * Line property set that builds a presentation ShapeProperties element from the inherited
 * position, geometry and fill, plus an outline sized by LineWeigth.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Presentation;

namespace evrilix.ListLabel.Export.PowerPoint.Properties
{
    public class PowerPointPropertiesLine : PowerPointPropertiesBase
    {

        public double LineWeigth { get; set; }

        public int LineType { get; set; }


        public PowerPointPropertiesLine()
            : base()
        {


        }

        public DocumentFormat.OpenXml.Presentation.ShapeProperties Serialize()
        {
           

            DocumentFormat.OpenXml.Presentation.ShapeProperties p = new DocumentFormat.OpenXml.Presentation.ShapeProperties();
            
            p.Append(this.Position.Serialize());

            // ShapeType must already be set; the empty adjust list is added to that geometry
            // object itself, which is then attached to p as is.
            this.ShapeType.Append(new AdjustValueList());
            p.Append(this.ShapeType);

            // Convert.ToInt32 rounds halves to even, so a weight of 2.5 gives width 2 and 3.5
            // gives 4.
            Outline o = new Outline() { Width = Convert.ToInt32(this.LineWeigth) };
            p.Append(o);
            // The line colour comes from PropertyFill.FillColor as a solid fill inside the
            // outline, not from StrokeColor.
            o.Append(this.PropertyFill.CreateFill(FillTypeValues.Solid));

            return p;
        }
    }
}
