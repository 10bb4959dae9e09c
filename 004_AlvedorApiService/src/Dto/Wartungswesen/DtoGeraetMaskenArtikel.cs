/*
 * An article linked to a device template by GeraeteMaskenId.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoGeraetMaskenArtikel : DtoGeraetArtikelBase
    {
        public int GeraeteMaskenId { get; set; }
    }
}
