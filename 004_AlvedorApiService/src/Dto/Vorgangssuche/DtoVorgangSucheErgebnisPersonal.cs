/*
 * Staff search hit that only fixes LookupType to Personal and adds no fields.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisPersonal : DtoVorgangSucheErgebnisBase
    {
        public DtoVorgangSucheErgebnisPersonal() : base(LookupType.Personal)
        {
        }
    }
}
