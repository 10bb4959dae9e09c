/*
 * A device of an installation: the base device fields plus id, installation number, articles, and
 * its level and group, both as ids and as objects.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using System.Collections.Generic;

    public class DtoGeraet : DtoGeraetBase
    {
        /// <summary>
        /// Starts with an empty article set and placeholder level and group objects whose Id is -1,
        /// so Ebene and Gruppe are not null after construction.
        /// </summary>
        public DtoGeraet()
        {
            this.Artikel = new HashSet<DtoGeraetArtikel>();
            
            Ebene = new DtoGeraetEbene { Id = -1};
            Gruppe = new DtoGeraetGruppe { Id = -1};
        }

        public int GeraeteId { get; set; }

        public string AnlagenNummer { get; set; }

        public ICollection<DtoGeraetArtikel> Artikel { get; set; }

        /// <summary>
        /// These nullable ids are separate from the Ebene and Gruppe objects; nothing keeps the two
        /// in step.
        /// </summary>
        public int? EbeneId { get; set; }

        public int? GruppeId { get; set; }

        public DtoGeraetEbene Ebene { get; set; }

        public DtoGeraetGruppe Gruppe { get; set; }

        public string NichtKonvertierbar { get; set; }
    }
}
