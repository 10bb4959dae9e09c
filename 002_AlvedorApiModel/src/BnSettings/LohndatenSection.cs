/*
 * Binds an XML element's name and value attributes; ParsedValue turns commas into dots and parses
 * invariantly, so "12,5" gives 12.5.
 */
using System.Xml.Serialization;

namespace Alvedor.Api.Model.BnSettings
{
    public class LohndatenSection
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("value")]
        public string Value { get; set; }
        public decimal ParsedValue => decimal.Parse(Value.Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
    }
}
