/*
 * Declares searches over maintenance orders, contracts and plants that return archive search
 * results; every call takes a search term and a caller-supplied AutoMapper configuration provider.
 */
using Alvedor.Api.Service.Dto.Archiv;

namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
    public interface IArchivWartungService
    {
        Task<IEnumerable<DtoSearchResultArchivVorgang>> SearchWartungVorgaengeAsync(string searchTerm, global::AutoMapper.IConfigurationProvider mapper);
        Task<IEnumerable<DtoSearchResultArchivVorgang>> SearchWartungVertraegeAsync(string searchTerm, global::AutoMapper.IConfigurationProvider mapper);
        Task<IEnumerable<DtoSearchResultArchivVorgang>> SearchWartungAnlagenAsync(string searchTerm, global::AutoMapper.IConfigurationProvider mapper);
    }
}
