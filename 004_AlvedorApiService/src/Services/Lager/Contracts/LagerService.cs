/*
 * Declares loading the Lagerverzeichnis string and the articles at one lagerortId for the given
 * Kataloge.
 */
using Alvedor.Api.Service.Dto.Artikel;

namespace Alvedor.Api.Service.Services.Lager.Contracts
{
    public interface ILagerService
    {
        Task<string> LoadLagerverzeichnisAsync();
        Task<IEnumerable<DtoArtikel>> LoadArtikelInLagerverzeichnisAsync(int lagerortId, string[] kataloge);
    }
}
