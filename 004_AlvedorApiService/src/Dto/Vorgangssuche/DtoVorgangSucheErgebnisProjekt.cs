/*
 * Project search hit on the process base with LookupType Projekt. It adds AchitektenAdresse,
 * BauherrenAdresse and a nullable AuftragStatus, which is null when no status is set.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisProjekt : DtoVorgangSucheErgebnisVorgangBase
    {
        public DtoVorgangSucheErgebnisProjekt() : base(LookupType.Projekt)
        {
        }

        public string AchitektenAdresse { get; set; }
        public string BauherrenAdresse { get; set; }
        public ProjektHauptstatus? AuftragStatus { get; set; }
    }
}
