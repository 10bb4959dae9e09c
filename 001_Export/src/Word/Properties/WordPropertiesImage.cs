using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using DocumentFormat.OpenXml.Packaging;

namespace evrilix.ListLabel.Export.Word.Properties
{
    /// <summary>
    /// Properties for images in Microsoft Word
    /// </summary>
    public class WordPropertiesImage : WordRectProperties
    {
        /// <summary>
        /// Gets or sets the Filename
        /// </summary>
        public string FileName { get; set; }
        
        /// <summary>
        /// Gets or sets the MainDocumentPart
        /// </summary>
        public MainDocumentPart MainDocumentPart { get; set; }

        public bool IsGauge { get; set; }

        /// <summary>
        /// Initializes an instance of WordPropertiesImage
        /// </summary>
        public WordPropertiesImage()
        {
        }

        /// <summary>
        /// Serializes the properties as an open XML element
        /// </summary>
        /// <returns>An Open XML element</returns>
        public OpenXmlElement Serialize()
        {
            ShapeProperties shapeProperties = new ShapeProperties();
            shapeProperties.Append(Position.Serialize());

            // ShapeType is changed in place and attached to the new element, so each call adds
            // another AdjustValueList to the same object.
            this.ShapeType.Append(new DocumentFormat.OpenXml.Drawing.AdjustValueList());
            shapeProperties.Append(this.ShapeType);

            return shapeProperties;
        }
    }
}
