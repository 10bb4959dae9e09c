/*
 * A device template: the base device fields plus template id, template articles and a group name
 * as text.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using System.Collections.Generic;

    public class DtoGeraetMaske : DtoGeraetBase
    {
        public DtoGeraetMaske()
        {
            this.Artikel = new HashSet<DtoGeraetMaskenArtikel>();
        }

        public int GeraeteMaskenId { get; set; }

        public ICollection<DtoGeraetMaskenArtikel> Artikel { get; set; }

        public string Gruppe { get; set; }
    }
}
