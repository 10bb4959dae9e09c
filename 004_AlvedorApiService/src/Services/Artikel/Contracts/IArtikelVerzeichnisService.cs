/*
 * Declares article folder queries: the folder list for a catalogue abbreviation, optionally on a
 * caller-supplied IAlvedorContext, and the articles or article keys held in a given folder, the
 * keys limited by catalogue and take count.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto;

namespace Alvedor.Api.Service.Services.Artikel.Contracts
{
    public interface IArtikelVerzeichnisService
    {
        Task<IEnumerable<DtoArtikelVerzeichnis>> LoadVerzeichnisAsync(string katalogkuerzel);
        Task<IEnumerable<DtoArtikelVerzeichnis>> LoadVerzeichnisAsync(string katalogkuerzel, IAlvedorContext ctx);
        Task<IEnumerable<DtoArtikel>> LoadArtikelInVerzeichnisAsync(DtoArtikelVerzeichnis verzeichnis);
        Task<IEnumerable<string>> LoadArtikelSchluesselInVerzeichnisAsync(DtoArtikelVerzeichnis verzeichnis, string katalog, int take);
    }
}
