/*
 * Public contract for DtoWartungAntrittPrioritaet entries. Add and save yield an int, and delete
 * takes an int id.
 */
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungAntrittPrioritaetService
{
    Task<IEnumerable<DtoWartungAntrittPrioritaet>> LoadPrioritaetenAsync();

    Task<int> AddPrioritaetAsync(DtoWartungAntrittPrioritaet antrittPrioritaet);

    Task<int> SavePrioritaetAsync(DtoWartungAntrittPrioritaet antrittPrioritaet);

    Task DeletePrioritaetAsync(int id);
}
