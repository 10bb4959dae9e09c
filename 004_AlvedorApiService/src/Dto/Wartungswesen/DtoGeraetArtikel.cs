/*
 * An article linked to a device by GeraeteId.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoGeraetArtikel : DtoGeraetArtikelBase
    {
        public int GeraeteId { get; set; }
    }
}
