/*
 * Maintenance-contract hit with LookupType fixed to Wartungsvertrag. It adds the contract number
 * and the plant subject.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisWartungVertrag : DtoVorgangSucheErgebnisWartungBase
    {
        public DtoVorgangSucheErgebnisWartungVertrag() : base(LookupType.Wartungsvertrag)
        {
        }

        public string Vertragsnummer { get; set; }
        public string AnlagenBetreff { get; set; }
    }
}
