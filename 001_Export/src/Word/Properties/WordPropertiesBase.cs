/*
 * Holds the settings shared by every Word shape property class: position, paragraphs, fill, stroke
 * and preset geometry. Defaults are set at construction, and each subclass provides its own
 * serialization.
 */
using evrilix.ListLabel.Export.Word.Properties;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;

namespace evrilix.ListLabel.Export.Word.Properties
{
    public abstract class WordPropertiesBase : IWordProperty
    {
        public WordPropertyPosition Position { get; set; }

        public WordPropertyParagraphs Paragraphs { get; set; }

        public WordPropertyFill PropertyFill { get; set; }

        public HexColor StrokeColor { get; set; }

        public double StrokeWeight { get; set; }

        public PresetGeometry ShapeType { get; set; }

        /// <summary>
        /// Stroke defaults to white at weight 0.75; ShapeType stays null here until a derived
        /// constructor assigns a preset.
        /// </summary>
        public WordPropertiesBase()
        {
            Position = new WordPropertyPosition();
            Paragraphs = new WordPropertyParagraphs();
            PropertyFill = new WordPropertyFill();
            StrokeColor = HexColor.White;
            StrokeWeight = .75;
        }

        public abstract OpenXmlElement Serialize();
    }
}
