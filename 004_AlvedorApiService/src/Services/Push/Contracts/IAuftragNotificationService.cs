/*
 * Declares the public contract returning, for a mandant, two string-keyed notification lists as a
 * named tuple: neueAuftraege and entzogeneAuftraege.
 */
using Alvedor.Api.Service.Dto.Push;

namespace Alvedor.Api.Service.Services.Push.Contracts;

public interface IAuftragNotificationService
{
    Task<(IEnumerable<DtoNotificationInfo<string>> neueAuftraege, IEnumerable<DtoNotificationInfo<string>> entzogeneAuftraege)> GetAuftragNotificationsAsync(string mandant);
}
