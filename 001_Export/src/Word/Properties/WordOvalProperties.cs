/*
 * Describes an ellipse shape for the Word export; serialization is the rectangle's, and only the
 * preset geometry differs.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using ShapeProperties = DocumentFormat.OpenXml.Drawing.ShapeProperties;

namespace evrilix.ListLabel.Export.Word.Properties
{
    public sealed class WordOvalProperties : WordRectProperties
    {
        public WordOvalProperties()
        {
            // Replaces the rectangle preset that the base constructor assigned.
            ShapeType = new PresetGeometry() { Preset = ShapeTypeValues.Ellipse };
        }

        public override OpenXmlElement Serialize()
        {
            return base.Serialize();
        }
    }
}
