/*
 * Oval shape: the constructor replaces the geometry on the Properties object inherited from
 * PowerPointShape with an ellipse preset, and Serialize narrows the base result to a presentation
 * Shape.
 */
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Presentation;

namespace evrilix.ListLabel.Export.PowerPoint
{
    internal class PowerPointOval : PowerPointShape
    {
        public PowerPointOval()
        {

            this.Properties.ShapeType = new PresetGeometry() { Preset = ShapeTypeValues.Ellipse };



        }
        /// <summary>
        /// Hides the base method; the `as` cast gives null if the base result is not a presentation
        /// Shape.
        /// </summary>
        public new DocumentFormat.OpenXml.Presentation.Shape Serialize()
        {
            return base.Serialize() as DocumentFormat.OpenXml.Presentation.Shape;
        }


    }
}
