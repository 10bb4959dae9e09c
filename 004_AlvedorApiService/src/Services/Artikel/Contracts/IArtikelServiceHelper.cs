/*
 * Declares article lookups by key list: loading full articles, and filtering keys to those valid
 * for a catalogue, limited by a take count.
 */
using Alvedor.Api.Service.Dto.Artikel;

namespace Alvedor.Api.Service.Services.Artikel.Contracts
{
    public interface IArtikelServiceHelper
    {
        Task<IEnumerable<DtoArtikel>> LoadArtikelbySchluesselAsync(List<string> schluessel);
        Task<IEnumerable<string>> LoadGueltigeArtikelSchluesselBySchluesselAsync( List<string> schluessel, string katalog, int take);
    }
}
