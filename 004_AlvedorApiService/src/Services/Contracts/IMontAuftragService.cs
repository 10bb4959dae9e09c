/*
 * Returns a search query over assembly journal entries; as an IQueryable, it runs when the caller
 * enumerates it.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IMontAuftragService
    {
        Task<IQueryable<MontJourn>> CreateSearchQueryAsync(string searchTerm);
    }
}
