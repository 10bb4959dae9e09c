using Alvedor.Api.Service.Dto.Artikel;

namespace Alvedor.Api.Service.Services.Artikel.Contracts
{
    /// <summary>
    /// Keep both overloads consistent, since the filtered one falls back to the full list.
    /// </summary>
    public interface IKatalogService
    {
        Task<IEnumerable<DtoKatalog>> LoadKatalogeAsync();
        /// <summary>
        /// Ohne Angabe von katalogKuerzel wie LoadKatalogeAsync
        /// </summary>
        Task<IEnumerable<DtoKatalog>> LoadKatalogeAsync(IList<string> katalogKuerzel);
    }
}
