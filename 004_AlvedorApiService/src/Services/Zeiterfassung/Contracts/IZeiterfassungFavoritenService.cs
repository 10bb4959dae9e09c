/*
 * Declares adding, removing and loading favourite DtoSearchResultZeiterfassungTermin entries; all
 * three return a Task despite lacking the Async suffix.
 */
using Alvedor.Api.Service.Dto.Zeiterfassung;

namespace Alvedor.Api.Service.Services.Zeiterfassung.Contracts
{
    public interface IZeiterfassungFavoritenService
    {
        Task AddFavorite(DtoSearchResultZeiterfassungTermin favorite);

        Task RemoveFavorite(DtoSearchResultZeiterfassungTermin favorite);

        Task<IEnumerable<DtoSearchResultZeiterfassungTermin>> LoadFavorites();
    }
}
