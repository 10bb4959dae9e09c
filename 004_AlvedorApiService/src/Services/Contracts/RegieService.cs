/*
 * Declares generic Regie queries: a composable IQueryable search for any RegieBase subtype, a
 * status-to-text lookup, and an access check by regienummer.
 */
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Values;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IRegieService
    {
        Task<IQueryable<T>> CreateSearchQueryAsync<T>(string searchTerm) where T : RegieBase;
        IDictionary<RegieHauptStatus, string> GetHauptstatusLookup();
        Task EnsureRegieZugriffAsync<T>(string regienummer) where T : RegieBase;

    }
}
