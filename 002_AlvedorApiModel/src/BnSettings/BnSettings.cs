/*
 * XML model for a "mandanten" root whose repeated "mandant" children deserialize into a list.
 */
using System.Xml.Serialization;

namespace Alvedor.Api.Model.BnSettings;

[XmlRoot("mandanten")]
public class BnSettings
{
	[XmlElement("mandant")]
	public List<Mandant> Mandanten { get; set; }
}
