/*
 * Declares loading Vorgaenge and favourites by Bezugsziel, loading assigned orders, and adding or
 * removing a favourite. A separate settings contract exposes a WartungV2 flag.
 */
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Services.Favoriten.Contracts
{
    public interface IFavoritenService
    {
        Task<IEnumerable<DtoVorgangSucheErgebnisBase>> LoadVorgaengeUndFavoritenAsync(Bezugsziel bezugsziel);
        Task<IEnumerable<DtoVorgangSucheErgebnisBase>> LoadFavoritenAsync(Bezugsziel bezugsziel);
        /// <summary>
        /// Unlike the two loaders above, this returns a concrete List rather than an IEnumerable.
        /// </summary>
        Task<List<DtoVorgangSucheErgebnisBase>> LoadZugewieseneAuftraegeAsync(Bezugsziel bezugsziel);
        Task AddFavoritAsync(DtoVorgangFavorit favorit);
        Task RemoveFavoritAsync(DtoVorgangFavorit favorit);
    }

    public interface IFavoritenSettings
    {
        bool WartungV2 { get; }

    }
}
