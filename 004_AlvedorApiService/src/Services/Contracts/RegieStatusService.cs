/*
 * Declares loading the list of Auftrag status entries for Regie.
 */
using Alvedor.Api.Service.Dto.Regie;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IRegieStatusService
    {
        Task<IEnumerable<DtoRegieStatus>> GetAuftragStatusAsync();
    }
}
