namespace Alvedor.Api.Service.Services.Aktivitaet.Contracts
{
    public interface IAktivitaetenVerknuepfungService
    {
        /// <summary>
        /// Add <paramref name="childId"/> as child of <paramref name="parentId"/>.
        /// </summary>
        /// <returns>Die Hierarchie der angelegten Verknüpfung, z.B.: "1000_1001_1002"</returns>
        Task<string> AddVerknuepfungAsync(int parentId, int childId);

        /// <summary>
        /// Removes the parent-child link that AddVerknuepfungAsync created; both ids are needed.
        /// </summary>
        Task DeleteVerknuepfungAsync(int parentId, int childId);
    }
}
