/*
 * Extends DtoSelektBase with an optional, nullable SelektIndex.
 */
using Alvedor.Api.Model.Values.Adresse;

namespace Alvedor.Api.Service.Dto.Adressen
{
    public class DtoSelekt : DtoSelektBase
    {
        public SelektIndex? SelektIndex { get; set; }
    }
}
