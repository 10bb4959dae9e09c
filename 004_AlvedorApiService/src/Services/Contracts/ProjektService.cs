/*
 * Declares the project contract: loading, saving and searching DtoProjekt records, option lists
 * for Sachbearbeiter and Kategorien, enum-keyed status text lookups, and an access check by
 * project number.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Service.Dto.Projekte;
using Alvedor.Api.Service.Contracts;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IProjektService
    {
        Task<DtoProjekt> LoadProjektAsync(string projNr);
        Task<DtoProjektInfo> LoadProjektInfosAsync(string projektnummer);
        Task<DtoProjekt> SaveProjektAsync(DtoProjekt dto);
        Task<IEnumerable<DtoSearchResultProjekt>> SearchAsync(string searchTerm);
        Task<IEnumerable<IOptionItem<string>>> LoadSachbearbeiterAsync();
        Task<IEnumerable<IOptionItem<string>>> LoadKategorienAsync();
        /// <summary>
        /// Returns an IQueryable over the Projekt entity rather than results, so callers can add
        /// further query operators before enumerating it.
        /// </summary>
        Task<IQueryable<Projekt>> CreateSearchQueryAsync(string searchTerm);
        IDictionary<Model.Values.ProjektHauptstatus, string> GetHauptstatusLookup();
        IDictionary<Model.Values.Projekt.NachtragStatus, string> GetNachtragStatusLookup();
        Task EnsureProjektZugriffAsync(string projektnummer);
    }
}
