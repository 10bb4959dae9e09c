/*
 * Describes a straight-line shape for the Word export by reusing the rectangle serialization
 * unchanged and swapping only the preset geometry.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using ShapeProperties = DocumentFormat.OpenXml.Drawing.ShapeProperties;

namespace evrilix.ListLabel.Export.Word.Properties
{
    public sealed class WordLineProperties : WordRectProperties
    {
        public int LineType { get; set; }
   
        public WordLineProperties()
        {
            // Runs after the rectangle constructor, so this line preset replaces the rectangle
            // one.
            ShapeType = new PresetGeometry() { Preset = ShapeTypeValues.Line };
        }

        public override OpenXmlElement Serialize()
        {
            return base.Serialize();
        }
    }
}
