using DocumentFormat.OpenXml;

namespace evrilix.ListLabel.Export.Word
{
    /// <summary>
    /// A base class for a WordObject
    /// </summary>
    public abstract class WordObject
    {
        /// <summary>
        /// Builds the Open XML element that represents this object.
        /// </summary>
        public abstract OpenXmlElement GenerateObject();

        public WordObject()
        {
        }
    }
}
