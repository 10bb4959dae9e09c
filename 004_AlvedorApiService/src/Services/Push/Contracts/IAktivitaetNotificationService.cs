/*
 * Declares the public contract returning DtoNotificationInfo entries with int keys for a given
 * timestamp.
 */
using Alvedor.Api.Service.Dto.Push;

namespace Alvedor.Api.Service.Services.Push.Contracts;

public interface IAktivitaetNotificationService
{
    Task<IEnumerable<DtoNotificationInfo<int>>> GetAktivitaetNotificationsAsync(DateTime timestamp);
}
