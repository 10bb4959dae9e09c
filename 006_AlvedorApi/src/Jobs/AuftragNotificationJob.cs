/*
 * A Quartz job that collects new and withdrawn order notifications, per tenant when firms are
 * given, and sends a push for each one to its recipients. Execute checks the DisableNotifications
 * switch and the first-run flag. SendeBenachrichtigungen then gathers results through
 * GetBenachrichtigungen, once per firm or once with an empty tenant, removes duplicates, and
 * passes them to SendBenachrichtigungen. Firmen and Scope are set by the job factory before
 * Execute; the order service is resolved from Scope on every query, so Scope must be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Service.Dto.Push;
using Alvedor.Api.Service.Dto.Push.Comparer;
using Alvedor.Api.Service.Services.Push.Contracts;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Quartz;

namespace Alvedor.Api.Svc.Jobs
{
    [DisallowConcurrentExecution]
    internal class AuftragNotificationJob: IAlvedorScopedJob, IAlvedorMandatenAbhaenging
    {
        private readonly IConfiguration _configuration;
        private readonly ILogger<AuftragNotificationJob> _logger;
        private readonly IPushService _pushService;

        public AuftragNotificationJob(ILogger<AuftragNotificationJob> logger,
            IPushService pushService,
            IConfiguration configuration)
        {
            _logger = logger;
            _pushService = pushService;
            _configuration = configuration;
        }

        /// <summary>
        /// Marked obsolete but still read in the log message of GetBenachrichtigungen.
        /// </summary>
        [Obsolete]
        public static TimeSpan RepeatIntervall => TimeSpan.FromMinutes(5);
        public List<string> Firmen { get; set; }
        public IServiceScope Scope { get; set; }

        public async Task Execute(IJobExecutionContext context)
        {
            _logger.LogTrace("{Method} ({context})",nameof(Execute),context);

            if (_configuration.GetValue("DisableNotifications", false))
            {
                _logger.LogWarning("Auftrag-Push-Notifications sind deaktiviert.");
                return;
            }

            // PreviousFireTimeUtc is empty only on the trigger's first firing.
            var firstRun = !context.PreviousFireTimeUtc.HasValue;

            await SendeBenachrichtigungen(firstRun);
        }

        private async Task SendeBenachrichtigungen(bool firstRun)
        {
            _logger.LogTrace("{Method} ({firstRun})",nameof(SendeBenachrichtigungen),firstRun);

            List<DtoNotificationInfo<string>> alleNeuenAuftraege = [];
            List<DtoNotificationInfo<string>> alleEntzogenenAuftraege = [];

            // With no firm list, or an empty one, a single query runs with an empty tenant string.
            if (Firmen == null || !Firmen.Any())
            {
                (IEnumerable<DtoNotificationInfo<string>> neueAuftraege, IEnumerable<DtoNotificationInfo<string>> entzogeneAuftraege) = await GetBenachrichtigungen(string.Empty);
                alleNeuenAuftraege = neueAuftraege.ToList();
                alleEntzogenenAuftraege = entzogeneAuftraege.ToList();
            }
            else
            {
                // Each firm's results are appended to one shared list per kind; duplicates across
                // firms are removed after the loop.
                foreach (string mandant in Firmen)
                {
                    (IEnumerable<DtoNotificationInfo<string>> neueAuftraege, IEnumerable<DtoNotificationInfo<string>> entzogeneAuftraege) =
                        await GetBenachrichtigungen(mandant);

                    alleNeuenAuftraege.AddRange(neueAuftraege);
                    alleEntzogenenAuftraege.AddRange(entzogeneAuftraege);
                }
            }

            // On the first run the queries still run, but nothing is sent.
            if (firstRun)
            {
                return;
            }

            // Entries that NotificationInfoComparer treats as equal are sent once. For example, an
            // entry reported by two firms that the comparer judges equal leads to one push, not
            // two.
            alleNeuenAuftraege = alleNeuenAuftraege.Distinct(new NotificationInfoComparer()).ToList();
            alleEntzogenenAuftraege = alleEntzogenenAuftraege.Distinct(new NotificationInfoComparer()).ToList();

            await SendBenachrichtigungen(alleNeuenAuftraege, alleEntzogenenAuftraege);
        }

        private async Task<(IEnumerable<DtoNotificationInfo<string>>, IEnumerable<DtoNotificationInfo<string>>)> GetBenachrichtigungen(string mandant)
        {
            _logger.LogInformation("Automatische Ueberpruefung der Wiedervorlage zur Auftrag-Pushbenachrichtigung (Intervall: {RepeatIntervall}, Mandant: {mandant}).", RepeatIntervall, mandant);

            var pushService = Scope.ServiceProvider.GetRequiredService<IAuftragNotificationService>();

            if (!string.IsNullOrEmpty(mandant))
            {
                // The tenant is placed into the request query as "mandant" on the scope's
                // HttpContextAccessor. An empty HttpContext is created when none exists, because
                // the job runs outside any real request.
                IHttpContextAccessor accessor = Scope.ServiceProvider.GetService<IHttpContextAccessor>();
                // If no accessor is registered, this tenant yields two empty lists instead of an
                // error.
                if (accessor == null)
                {
                    return (new List<DtoNotificationInfo<string>>(), new List<DtoNotificationInfo<string>>());
                }
                accessor.HttpContext ??= new DefaultHttpContext();
                // The query collection is replaced, not extended, so each firm in the loop
                // overwrites the previous "mandant" value in the same scope.
                accessor.HttpContext.Request.Query = new QueryCollection(new Dictionary<string, StringValues>()
                {
                    {"mandant", new StringValues(mandant)}
                });
            }

            // The returned tuple holds new orders first and withdrawn orders second, which matches
            // how SendeBenachrichtigungen deconstructs it.
            return await pushService.GetAuftragNotificationsAsync(mandant ?? string.Empty);
        }

        /// <summary>
        /// All new-order pushes are sent before any withdrawn-order pushes, with one awaited call
        /// per entry; an exception stops the remaining sends.
        /// </summary>
        private async Task SendBenachrichtigungen(IEnumerable<DtoNotificationInfo<string>> neueAuftraege, IEnumerable<DtoNotificationInfo<string>> entzogeneAuftraege)
        {
            foreach (var info in neueAuftraege)
            {
                await _pushService.SendNeuerAuftragNachrichtAsync(info.Id, info.Empfaenger.ToList());
            }

            foreach (var info in entzogeneAuftraege)
            {
                await _pushService.SendAuftragEntzogenNotificationAsync(info.Id, info.Empfaenger.ToList());
            }
        }
    }
}
