/*
 * Declares a composable IQueryable search over WartAuftraege and a lookup from WartAuftragStatus
 * to text.
 */
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IWartAuftragService
    {
        Task<IQueryable<WartAuftraege>> CreateSearchQueryAsync(string searchTerm);
        IDictionary<WartAuftragStatus, string> GetWartAuftragStatusLookup();
    }
}
