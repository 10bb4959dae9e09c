/*
 * Builds a picture's shape properties from the position and shape geometry held in the base class.
 */
using DocumentFormat.OpenXml;
using Drawing = DocumentFormat.OpenXml.Drawing;
using Presentation = DocumentFormat.OpenXml.Presentation;

namespace evrilix.ListLabel.Export.PowerPoint.Properties
{
    public class PowerPointPropertiesImage : PowerPointPropertiesBase
    {
        public string FileName { get; set; }

        public PowerPointPropertiesImage()
        {
        }

        public Presentation.ShapeProperties Serialize()
        {
            Presentation.ShapeProperties shapeProperties = new Presentation.ShapeProperties();

            // Position is appended before the geometry, which is the order the shape-properties
            // schema requires.
            shapeProperties.Append(this.Position.Serialize());

            this.ShapeType.Append(new Drawing.AdjustValueList());

            shapeProperties.Append(this.ShapeType);

            return shapeProperties;
        }
    }
}
