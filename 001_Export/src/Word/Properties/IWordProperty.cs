/*
 * Lets a Word property turn itself into an Open XML element.
 */
namespace evrilix.ListLabel.Export.Word.Properties
{
	using DocumentFormat.OpenXml;

	public interface IWordProperty
	{
		OpenXmlElement Serialize();
	}
}
