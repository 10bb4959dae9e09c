/*
 * Every minute, fetches the appointments due for a push notification at the trigger's fire time
 * and sends each one to its recipients, unless DisableNotifications is true.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Push.Contracts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;

namespace Alvedor.Api.Svc.Jobs;

internal class TerminNotificationJob : IAlvedorScopedJob
{
    private readonly ILogger<TerminNotificationJob> _logger;
    private readonly ITerminNotificationService _terminNotificationService;
    private readonly IPushService _pushService;
    private readonly IConfiguration _configuration;
    private readonly ICultureService _cultureService;

    public TerminNotificationJob(ILogger<TerminNotificationJob> logger, ITerminNotificationService terminNotificationService, IPushService pushService, IConfiguration configuration,
        ICultureService cultureService)
    {
        _logger = logger;
        _terminNotificationService = terminNotificationService;
        _pushService = pushService;
        _configuration = configuration;
        _cultureService = cultureService;
    }

    /// <summary>
    /// Read by AlvedorJobManager to build the repeating trigger.
    /// </summary>
    public static TimeSpan RepeatIntervall => TimeSpan.FromMinutes(1);
    public IServiceScope Scope { get; set; }

    public async Task Execute(IJobExecutionContext context)
    {
        _logger.LogTrace("{Method} ({context})", nameof(Execute), context);

        if (_configuration.GetValue("DisableNotifications", false))
        {
            _logger.LogWarning("Termin-Push-Notifications sind deaktiviert.");
            return;
        }

        _logger.LogInformation("Automatische Ueberpruefung der Wiedervorlage zur Termin-Pushbenachrichtigung (Intervall: {RepeatIntervall}).", RepeatIntervall);

        // Formats the fire time as local time with the culture's short pattern "g", which has no
        // seconds, then parses it back, so the value is cut to the minute: 10:07:42 becomes
        // 10:07:00. Despite its name, the variable holds local time.
        var executedFireTimeUtc = DateTime.Parse(context.FireTimeUtc.LocalDateTime.ToString("g", _cultureService.CurrentCulture), _cultureService.CurrentCulture);
        var termine = await _terminNotificationService.GetTerminNotificationsAsync(executedFireTimeUtc);
        foreach (var termin in termine)
        {
            // One push per appointment, awaited in turn; an exception ends the run for the
            // appointments still left.
            await _pushService.SendNeuerTerminNachrichtAsync(termin.Id, termin.Empfaenger.ToList());
        }
    }
}
