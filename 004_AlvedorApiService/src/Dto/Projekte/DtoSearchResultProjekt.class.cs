/*
 * Project search hit that adds the four addresses as preformatted strings and a main status that,
 * unlike DtoProjektInfo.Status, may be null.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Dto.Projekte
{
    public class DtoSearchResultProjekt : DtoProjekt
    {
        public string ProjAdr { get; set; }
        public string RechAdr { get; set; }
        public string ArchAdr { get; set; }
        public string BauHrAdr { get; set; }
        public ProjektHauptstatus? AuftragStatus { get; set; }
    }
}
