/*
 * Shared base for the push notification services: it keeps the logger and database context, loads
 * the distinct registered login abbreviations in ascending order, and merges notifications that
 * share an Id. The order notification service calls the loader first and the merge last.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto.Push;
using Alvedor.Api.Service.Enums.Push;

namespace Alvedor.Api.Service.Services.Push
{
    internal abstract class NotificationServiceBase
    {
        protected readonly ILogger Logger;
        protected readonly IAlvedorContext Ctx;
        
        protected NotificationServiceBase(ILogger logger, IAlvedorContext ctx)
        {
            Logger = logger;
            Ctx = ctx;
        }
        /// <summary>
        /// Returns the query task without awaiting it, so the caller awaits it. Duplicate
        /// registrations per login collapse to one entry.
        /// </summary>
        protected Task<List<string>> LoadRegistierteBenutzerkuerzelAsync()
        {
            Logger.LogTrace("{Method} ()", nameof(LoadRegistierteBenutzerkuerzelAsync));
            
            return Ctx.LogNotificationRegistrations
                .Select(r => r.Anmeldekuerzel)
                .Distinct()
                .OrderBy(r => r)
                .ToListAsync();
        }
        
        /// <summary>
        /// The first occurrence of each Id keeps its position, and later duplicates only add
        /// recipients. For example, "A" to u1 and "A" to u2 yield one "A" for u1 and u2. The given
        /// type replaces each MessageType.
        /// </summary>
        protected IEnumerable<DtoNotificationInfo<T>> VerdichteBenachrichtigungen<T>(List<DtoNotificationInfo<T>> benachrichtungen, MessageType type) where T : IEquatable<T>
        {
            Logger.LogTrace("{Method} ({benachrichtungen})", nameof(VerdichteBenachrichtigungen), nameof(benachrichtungen));
            
            var result = new List<DtoNotificationInfo<T>>();
            foreach (var notification in benachrichtungen)
            {
                var obj = result.FirstOrDefault(b => b.Id.Equals(notification.Id));
                if (obj is null)
                    result.Add(new DtoNotificationInfo<T> { Id = notification.Id, Empfaenger = notification.Empfaenger, MessageType = type });
                else
                    obj.Empfaenger = obj.Empfaenger.Concat(notification.Empfaenger).Distinct();
            }

            return result;
        }
    }
}
