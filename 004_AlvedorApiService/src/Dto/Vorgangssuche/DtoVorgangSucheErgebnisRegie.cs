/*
 * Regie search hit on the process base with LookupType Regie. It adds a commission address and a
 * nullable RegieHauptStatus.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisRegie : DtoVorgangSucheErgebnisVorgangBase
    {
        public DtoVorgangSucheErgebnisRegie() : base(LookupType.Regie)
        {
        }

        public string KommissionsAdresse { get; set; }
        public RegieHauptStatus? AuftragStatus { get; set; }
    }
}
