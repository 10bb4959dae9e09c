/*
 * Holds the settings shared by PowerPoint property sets: position, text paragraphs, fill, stroke
 * colour and weight, and preset geometry. The constructor creates a new position, paragraph and
 * fill object, a white stroke and a 0.75 weight, but leaves ShapeType null. Subclass Serialize
 * methods append to ShapeType, so it must be set before they run.
 */
using evrilix.ListLabel.Export.PowerPoint.Properties;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;

namespace evrilix.ListLabel.Export.PowerPoint.Properties
{
    public class PowerPointPropertiesBase
    {

        public PowerPointPropertyPosition Position { get; set; }

        public PowerPointPropertyParagraphs Paragraphs { get; set; }

        public PowerPointPropertyFill PropertyFill
        {
            get;
            set;
        }

      
        public HexColor StrokeColor
        {
            get; set;

        }

      
        public double StrokeWeight
        {
            get;  set;
        }

        public PresetGeometry ShapeType { get; set; }


        public PowerPointPropertiesBase()
        {
            this.Position = new PowerPointPropertyPosition();
            this.Paragraphs = new PowerPointPropertyParagraphs();
            this.PropertyFill = new PowerPointPropertyFill();


            this.StrokeColor = HexColor.White;
            this.StrokeWeight = 0.75;


        }


    }
}
