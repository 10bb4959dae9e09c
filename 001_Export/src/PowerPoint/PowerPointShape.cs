/*
 * Serializes a shape, optionally marked as a text box, into a shape element carrying its shape
 * properties and its paragraphs. The class also owns the static id counter that lines, images and
 * tables draw from, so each object serialized in the process gets a distinct id.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Presentation;
using evrilix.ListLabel.Export.PowerPoint.Properties;

namespace evrilix.ListLabel.Export.PowerPoint
{
    public class PowerPointShape : IPowerPointObject
    {
        private PowerPointShapeProperties _propertiesRect;

        private bool _isTextArea;

        /// <summary>
        /// The counter starts at 3 and is incremented before use, so the first id handed out is 4.
        /// It is never reset, so ids keep rising across presentations within one process.
        /// </summary>
        private static int _nextShapeId = 3;

        internal static UInt32Value NextShapeId()
        {
            // Interlocked keeps the ids distinct even when several threads serialize objects at
            // once.
            return (uint)System.Threading.Interlocked.Increment(ref _nextShapeId);
        }

        public PowerPointShapeProperties Properties
        {
            get { return _propertiesRect; }
        }

        public PowerPointShape() : this(false)
        {
        }

        public PowerPointShape(bool isTextArea)
        {
            _propertiesRect = new PowerPointShapeProperties();
            _isTextArea = isTextArea;
        }

        public OpenXmlElement Serialize()
        {
            Shape shape = new Shape();

            NonVisualShapeProperties nonVisualShapeProperties1 = new NonVisualShapeProperties();
            NonVisualDrawingProperties nonVisualDrawingProperties1 = new NonVisualDrawingProperties() { Id = NextShapeId(), Name = System.DateTime.Now.ToString() };
            NonVisualShapeDrawingProperties nonVisualShapeDrawingProperties1 = new NonVisualShapeDrawingProperties();
            // The text box flag is the only difference between what the two constructors produce.
            if (_isTextArea)
            {
                nonVisualShapeDrawingProperties1.TextBox = true;
            }
            ApplicationNonVisualDrawingProperties applicationNonVisualDrawingProperties1 = new ApplicationNonVisualDrawingProperties();

            nonVisualShapeProperties1.Append(nonVisualDrawingProperties1);
            nonVisualShapeProperties1.Append(nonVisualShapeDrawingProperties1);
            nonVisualShapeProperties1.Append(applicationNonVisualDrawingProperties1);

            // The order follows the shape schema: non-visual properties, then shape properties,
            // then the text body built from Paragraphs.
            shape.Append(nonVisualShapeProperties1);
            shape.Append(_propertiesRect.SerializeShapeProperties());
            shape.Append(_propertiesRect.Paragraphs.Serialize());

            return shape;
        }
    }
}
