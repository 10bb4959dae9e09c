/*
 * Declares loading the public holidays between two dates.
 */
using Alvedor.Api.Service.Dto.Personal;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IFeiertagService
    {
        Task<IEnumerable<DtoFeiertag>> LoadFeiertageAsync(DateTime von, DateTime bis);
    }
}
