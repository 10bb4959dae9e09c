/*
 * Abstract middle layer for process hits. It passes the caller's LookupType through to the base
 * and adds delivery and billing addresses as text.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public abstract class DtoVorgangSucheErgebnisVorgangBase : DtoVorgangSucheErgebnisBase
    {
        protected DtoVorgangSucheErgebnisVorgangBase(LookupType lookupType) : base(lookupType)
        {
        }

        public string Lieferadresse { get; set; }
        public string Rechnungsadresse { get; set; }
    }
}
