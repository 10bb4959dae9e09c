/*
 * Maintenance-plant hit that only fixes LookupType to Wartungsanlage. All of its other fields come
 * from the maintenance base.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisWartungAnlage : DtoVorgangSucheErgebnisWartungBase
    {
        public DtoVorgangSucheErgebnisWartungAnlage() : base(LookupType.Wartungsanlage)
        {
        }
    }
}
