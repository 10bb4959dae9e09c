/*
 * Declares loading Regelarbeitszeit data: the valid id for a date, the user's entry without a user
 * parameter, net values for a date range, and all entries keyed by int id.
 */
using Alvedor.Api.Service.Dto.Personal;
using Alvedor.Api.Service.Services.Contracts;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IRegelarbeitzeitService
    {
        Task<int> LoadGueltigeRegelarbeitszeitIdAsync(DateTime datum);
        Task<DtoRegelarbeitszeit> LoadRegelarbeitszeitZuBenutzerAsync();
        Task<IEnumerable<DtoRegelarbeitszeitNetto>> LoadRegelarbeitszeitZuBenutzerAsync(DateTime von, DateTime bis);
        Task<Dictionary<int, DtoRegelarbeitszeit>> LoadRegelarbeitszeitenAsync();
    }
}
