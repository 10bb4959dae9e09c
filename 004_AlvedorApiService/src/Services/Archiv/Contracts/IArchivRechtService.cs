/*
 * Contract for archive access checks: the directory right per id, all directory ids with rights,
 * file validity and an access guard.
 */
using Alvedor.Api.Shared.Dto.Recht;

namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
    internal interface IArchivRechtService
    {
        Task<RechtLevel> GetVerzeichnisrechtAsync(int verzeichnisId);

        Task<IEnumerable<int>> GetAllVerzeichnisrechteIdsAsync();

        /// <summary>
        /// archivefilesId defaults to -1 when only the header id is given.
        /// </summary>
        Task<bool> CheckFileValideAsync(int archivHeaderId, int archivefilesId = -1);

        Task EnsureAccessAsync(int archivefileId);
    }
}
