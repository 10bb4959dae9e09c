/*
 * Declares the public contract returning int-keyed DtoNotificationInfo entries for a given
 * timestamp, matching the Aktivitaet variant.
 */
using Alvedor.Api.Service.Dto.Push;

namespace Alvedor.Api.Service.Services.Push.Contracts;

public interface ITerminNotificationService
{
    Task<IEnumerable<DtoNotificationInfo<int>>> GetTerminNotificationsAsync(DateTime timestamp);
}
