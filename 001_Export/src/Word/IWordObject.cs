/*
 * Lets a Word object turn itself into an Open XML element.
 */
using DocumentFormat.OpenXml;

namespace evrilix.ListLabel.Export.Word
{
	public interface IWordObject
	{
		OpenXmlElement Serialize();
	}
}
