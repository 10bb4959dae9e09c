/*
 * Declares loading wage types and activities, plus an int-to-int mapping between activities and
 * cost types.
 */
using Alvedor.Api.Service.Dto.Zeiterfassung;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface ILohnartService
    {
        Task<IEnumerable<DtoLohnart>> LoadLohnartenAsync();
        Task<IEnumerable<DtoTaetigkeit>> LoadTaetigkeitenAsync();

        Task<IDictionary<int, int>> LoadZuordnungenTaetigkeitKostenartAsync();
    }
}
