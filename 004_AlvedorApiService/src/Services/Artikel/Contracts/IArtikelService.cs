/*
 * Declares article catalogue queries: a total count and offset/count paging per catalogue,
 * searches within a catalogue or across stock articles, and the unit-of-measure options.
 */
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Services.Artikel.Contracts
{
    public interface IArtikelService
    {
        Task<int> LoadArtikelGesamtAnzahlAsync(string katalog);
        Task<IEnumerable<DtoArtikel>> LoadArtikelAsync(string katalog, int offset, int count);
        Task<IEnumerable<DtoOptionItem<DtoMengenEinheit>>> LoadMengenEinheitenAsync();
        Task<IEnumerable<DtoArtikel>> SearchArtikelAsync(string searchTerm, string katalog);
        Task<IEnumerable<DtoArtikel>> SearchLagerArtikelAsync(string searchTerm);
    }
}
