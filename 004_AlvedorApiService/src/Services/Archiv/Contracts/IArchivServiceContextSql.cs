/*
 * Declares archive SQL queries: per-folder content sums for a reference and document type, the
 * active archive licence, and an EAN code for a licence.
 */
using Alvedor.Api.Service.Dto.Archiv;

namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
    public interface IArchivServiceContextSql
    {
        Task<IEnumerable<(int? Id, int? Summe)>> GetArchivVerzeichnisInhalteAsync(Model.Values.Archiv.Bezugsart? bezugsart, string bezugsnummer, string dokumenttyp);
        Task<DtoLizenzInfo> GetAktivesArchivLizenzInfoAsync();
        Task<string> GetEanCodeAsync(DtoLizenzInfo lizenzInfo);

    }
}
