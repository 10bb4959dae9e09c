/*
 * Binds a Mandant element by its id attribute and reads two wrapper elements, dbfamilie and
 * lohndaten, each holding repeated section children, into lists.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Alvedor.Api.Model.BnSettings
{
    public class Mandant
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlArray("dbfamilie")]
        [XmlArrayItem("section")]
        public List<DbFamilieSection> DbFamilien { get; set; }

        [XmlArray("lohndaten")]
        [XmlArrayItem("section")]
        public List<LohndatenSection> Lohndaten { get; set; }
    }
}
