/*
 * A Quartz job that, on each trigger firing, asks the activity notification service for the
 * notifications due at the fire time and sends one push per returned entry to that entry's
 * recipients. The job factory sets the Scope property and later disposes it in ReturnJob; the job
 * itself does not read it. DisallowConcurrentExecution stops Quartz from running two instances of
 * this job detail at once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Service.Services.Push.Contracts;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;

namespace Alvedor.Api.Svc.Jobs
{
    [DisallowConcurrentExecution]
    internal class AktivitaetNotificationJob : IAlvedorScopedJob
    {
        private readonly ILogger<AktivitaetNotificationJob> _logger;
        private readonly IAktivitaetNotificationService _aktivitaetNotificationService;
        private readonly IPushService _pushService;
        private readonly IConfiguration _configuration;

        public AktivitaetNotificationJob(ILogger<AktivitaetNotificationJob> logger,
            IAktivitaetNotificationService aktivitaetNotificationService,
            IPushService pushService,
            IConfiguration configuration)
        {
            _logger = logger;
            _aktivitaetNotificationService = aktivitaetNotificationService;
            _pushService = pushService;
            _configuration = configuration;
        }

        /// <summary>
        /// This value is used only in the log message below; the job itself does not schedule
        /// anything.
        /// </summary>
        public static TimeSpan RepeatIntervall => TimeSpan.FromMinutes(1);
        public IServiceScope Scope { get; set; }

        public async Task Execute(IJobExecutionContext context)
        {
            _logger.LogTrace("{Method} ({context})",nameof(Execute),context);

            // When DisableNotifications is true, each run ends here before the service is queried;
            // a missing key reads as false.
            if (_configuration.GetValue("DisableNotifications", false))
            {
                _logger.LogWarning("Aktivitaet-Push-Notifications sind deaktiviert.");
                return;
            }

            _logger.LogInformation("Automatische Ueberpruefung der Wiedervorlage zur Aktivitaet-Pushbenachrichtigung (Intervall: {RepeatIntervall}).", RepeatIntervall);
            // Quartz leaves PreviousFireTimeUtc empty only on the trigger's first firing, so this
            // flag marks the first run.
            var firstRun = !context.PreviousFireTimeUtc.HasValue;
            // The UTC fire time is converted to the machine's local time before it is passed to
            // the service.
            DateTime aktuelleUhrzeit = context.FireTimeUtc.LocalDateTime;
            var notifications = await _aktivitaetNotificationService.GetAktivitaetNotificationsAsync(aktuelleUhrzeit);

            // On the first run the notifications are fetched but discarded, so nothing reported as
            // due at startup is pushed.
            if (firstRun)
            {
                return;
            }

            foreach (var info in notifications)
            {
                await _pushService.SendNeueAktivitaetNachrichtAsync(info.Id, info.Empfaenger.ToList());
            }
        }
    }
}
