/*
 * Abstract base for maintenance hits. It forwards the LookupType and adds the owner address and a
 * nullable Anlagenart to the process fields.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public abstract class DtoVorgangSucheErgebnisWartungBase : DtoVorgangSucheErgebnisVorgangBase
    {
        protected DtoVorgangSucheErgebnisWartungBase(LookupType lookupType) : base(lookupType)
        {
        }

        public string EigentuemerAdresse { get; set; }
        public Anlagenart? Anlagenart { get; set; }
    }
}
