/*
 * Lets a PowerPoint object turn itself into an Open XML element.
 */
using DocumentFormat.OpenXml;

namespace evrilix.ListLabel.Export.PowerPoint
{
    public interface IPowerPointObject
    {
        OpenXmlElement Serialize ();
    }
}
