/*
 * Turns a line's settings into a connection shape for the slide's shape tree. The constructor
 * fixes the preset geometry to a straight line. Serialize pairs fresh non-visual properties with
 * whatever Properties serializes, so any settings made on Properties before serializing appear in
 * the output.
 */
using evrilix.ListLabel.Export.PowerPoint.Properties;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Presentation;

namespace evrilix.ListLabel.Export.PowerPoint
{
    public class PowerPointLine
    {
        private PowerPointPropertiesLine _propertiesLine;

        public PowerPointPropertiesLine Properties
        {
            get { return _propertiesLine; }
        }

        public PowerPointLine()
        {
            _propertiesLine = new PowerPointPropertiesLine();
            _propertiesLine.ShapeType = new DocumentFormat.OpenXml.Drawing.PresetGeometry() { Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Line };
        }

        public ConnectionShape Serialize()
        {
            ConnectionShape Line = new ConnectionShape();

            NonVisualConnectionShapeProperties nonVisualConnectionShapeProperties1 = new NonVisualConnectionShapeProperties();
            // The id comes from the process-wide counter in PowerPointShape. The name is the
            // current local time as text, and because the default format stops at seconds, lines
            // built within the same second share a name.
            NonVisualDrawingProperties nonVisualDrawingProperties1 = new NonVisualDrawingProperties() { Id = PowerPointShape.NextShapeId(), Name = System.DateTime.Now.ToString() };
            NonVisualConnectorShapeDrawingProperties nonVisualConnectorShapeDrawingProperties1 = new NonVisualConnectorShapeDrawingProperties();
            ApplicationNonVisualDrawingProperties applicationNonVisualDrawingProperties1 = new ApplicationNonVisualDrawingProperties();

            nonVisualConnectionShapeProperties1.Append(nonVisualDrawingProperties1);
            nonVisualConnectionShapeProperties1.Append(nonVisualConnectorShapeDrawingProperties1);
            nonVisualConnectionShapeProperties1.Append(applicationNonVisualDrawingProperties1);

            // The non-visual properties must precede the shape properties, as the connection shape
            // schema requires.
            Line.Append(nonVisualConnectionShapeProperties1);
            Line.Append(this.Properties.Serialize());

            return Line;
        }
    }
}
