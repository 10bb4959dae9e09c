/*
 * Maintenance-order hit with LookupType Wartungsauftrag. On top of the maintenance base it adds
 * the HausverwalterAdresse, the status as text, the plant number and the plant subject.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisWartungAuftrag : DtoVorgangSucheErgebnisWartungBase
    {
        public DtoVorgangSucheErgebnisWartungAuftrag() : base(LookupType.Wartungsauftrag)
        {
        }

        public string HausverwalterAdresse { get; set; }
        public string AuftragStatus { get; set; }
        public string Wartungsanlagennummer { get; set; }
        public string AnlagenBetreff { get; set; }
    }
}
