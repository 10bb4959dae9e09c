/*
 * Keeps push-device registrations for the current user and sends notifications about activities,
 * appointments and assembly orders to the devices of given recipients. RegisterDeviceAsync and
 * UnregisterDeviceAsync add or delete a LogNotificationRegistrations row keyed by the user's
 * Anmeldekuerzel and the registration id. Each public send method looks up the recipients'
 * registrations for an app client, builds a subject from the database and passes a DtoNotification
 * to SendNotificationAsync. That method fetches a token, posts to a URL built from configuration,
 * logs reported failures and deletes the registrations the push server marks for removal.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Model.Values.Push;
using Alvedor.Api.Service.Dto.Push;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Push.Contracts;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Alvedor.Api.Web.Contracts;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Push;

internal class PushService : IPushService
{
    private readonly IConfiguration _configuration;
    private readonly IHttpConnect _httpConnect;
    private readonly ILogger<PushService> _logger;
    private readonly IAlvedorContext _ctx;
    /// <summary>
    /// Supplies the Anmeldekuerzel of the calling user, which owns every registration created or
    /// removed here.
    /// </summary>
    private readonly IBenutzerContext _benutzerContext;
    private readonly IKeycloakConnector _keycloakConnector;

    public PushService(ILogger<PushService> logger,
        IAlvedorContext ctx, IBenutzerContext benutzerContext,
        IConfiguration configuration, IHttpConnect httpConnect, IKeycloakConnector keycloakConnector)
    {
        _logger = logger;
        _ctx = ctx;
        _benutzerContext = benutzerContext;
        _configuration = configuration;
        _httpConnect = httpConnect;
        _keycloakConnector = keycloakConnector;
    }

    public async Task RegisterDeviceAsync(string registrationId, DeviceType deviceType, AppClientId appClientId)
    {
        _logger.LogTrace("{Method} ({registrationId}, {deviceType}, {appClientId})", nameof(RegisterDeviceAsync),
            registrationId, deviceType, appClientId);

        // A registration counts as existing when both the user and the registration id match; the
        // same registration id under another user is a separate row.
        var registration = await _ctx.LogNotificationRegistrations.FirstOrDefaultAsync(l =>
            l.Anmeldekuerzel == _benutzerContext.Anmeldekuerzel && l.RegistrationId == registrationId);

        // An existing row is left untouched, so registering again with a different DeviceType or
        // AppClientId keeps the stored values.
        if (registration is not null)
            return;

        registration = new LogNotificationRegistrations
        {
            Anmeldekuerzel = _benutzerContext.Anmeldekuerzel,
            DeviceType = deviceType,
            RegistrationId = registrationId,
            AppClientId = appClientId
        };

        _ctx.LogNotificationRegistrations.Add(registration);
        await _ctx.SaveChangesAsync();
    }

    public async Task UnregisterDeviceAsync(string registrationId)
    {
        _logger.LogTrace("{Method} ({registrationId})", nameof(UnregisterDeviceAsync), registrationId);

        // Only the caller's own row is found, so a registration id belonging to another user is
        // never removed here; an unknown id returns silently.
        var registration = await _ctx.LogNotificationRegistrations.FirstOrDefaultAsync(l =>
            l.Anmeldekuerzel == _benutzerContext.Anmeldekuerzel && l.RegistrationId == registrationId);

        if (registration is null)
            return;

        _ctx.LogNotificationRegistrations.Remove(registration);
        await _ctx.SaveChangesAsync();
    }

    public async Task SendNeueAktivitaetNachrichtAsync(int aktivitaetId, IList<string> empfaengerKuerzel)
    {
        _logger.LogTrace("{Method} ({aktivitaetId}, {empfaengerKuerzel})", nameof(SendNeueAktivitaetNachrichtAsync),
            aktivitaetId, empfaengerKuerzel);

        // One notification is sent per app client that has at least one matching device;
        // recipients with devices in two clients cause two posts.
        foreach (var appClientId in Enum.GetValues<AppClientId>())
        {
            var empfaenger = (await GetEmpfaengerAsync(empfaengerKuerzel, appClientId)).ToList();

            if (empfaenger.Count == 0)
                continue;

            // The subject is queried only after the empty check, so clients without devices cost
            // no subject lookup, but it is queried again for each client that sends.
            var betreff = await BuildAktivitaetNotificationSubjectAsync(aktivitaetId);

            var notification = new DtoNotification<int>(appClientId)
            {
                Id = aktivitaetId,
                MessageType = Enums.Push.MessageType.NeueAktivitaet, Empfaenger = empfaenger, Betreff = betreff
            };
            await SendNotificationAsync(notification);
        }
    }

    public async Task SendNeuerTerminNachrichtAsync(int terminId, IList<string> empfaengerKuerzel)
    {
        _logger.LogTrace("{Method} ({terminId}, {empfaengerKuerzel})", nameof(SendNeuerTerminNachrichtAsync), terminId,
            empfaengerKuerzel);

        foreach (var appClientId in Enum.GetValues<AppClientId>())
        {
            var empfaenger = (await GetEmpfaengerAsync(empfaengerKuerzel, appClientId)).ToList();

            if (empfaenger.Count == 0)
                continue;

            var betreff = await BuildTerminNotificationSubjectAsync(terminId);

            var notification = new DtoNotification<int>(appClientId)
            {
                Id = terminId,
                MessageType = Enums.Push.MessageType.NeuerTermin, Empfaenger = empfaenger, Betreff = betreff
            };
            await SendNotificationAsync(notification);
        }
    }

    public async Task SendAuftragEntzogenNotificationAsync(string montageauftragNr, IList<string> empfaengerKuerzel)
    {
        _logger.LogTrace("{Method} ({montageauftragNr}, {empfaengerKuerzel})",
            nameof(SendAuftragEntzogenNotificationAsync), montageauftragNr, empfaengerKuerzel);

        // Order notifications go only to devices of the KandA client, so one post is made at most.
        const AppClientId appClientId = AppClientId.KandA;

        var empfaenger = (await GetEmpfaengerAsync(empfaengerKuerzel, appClientId))
            .Where(e => e.AppClientId == appClientId)
            .ToList();

        if (empfaenger.Count == 0)
            return;

        // Built after the recipient check, so no lookup happens when nobody has a KandA device.
        var betreff = await BuildAuftragEntzogenNotificationSubjectAsync(montageauftragNr);

        var notification = new DtoNotification<string>(appClientId)
        {
            Id = montageauftragNr,
            MessageType = Enums.Push.MessageType.AuftragEntzogen,
            Empfaenger = empfaenger,
            Betreff = betreff,
            AppClientId = appClientId
        };

        await SendNotificationAsync(notification);
    }

    public async Task SendNeuerAuftragNachrichtAsync(string montageauftragNr, IList<string> empfaengerKuerzel)
    {
        _logger.LogTrace("{Method} ({montageauftragNr}, {empfaengerKuerzel})",
            nameof(SendNeuerAuftragNachrichtAsync), montageauftragNr, empfaengerKuerzel);

        const AppClientId appClientId = AppClientId.KandA;

        var empfaenger = (await GetEmpfaengerAsync(empfaengerKuerzel, appClientId))
            .Where(e => e.AppClientId == appClientId)
            .ToList();

        if (empfaenger.Count == 0)
            return;

        // As for withdrawn orders, the subject query is skipped when there are no recipients.
        var betreff = await BuildNeuerAuftragNotificationSubjectAsync(montageauftragNr);

        var notification = new DtoNotification<string>(appClientId)
        {
            Id = montageauftragNr,
            MessageType = Enums.Push.MessageType.NeuerAuftrag,
            Empfaenger = empfaenger,
            Betreff = betreff,
            AppClientId = appClientId
        };

        await SendNotificationAsync(notification);
    }

    private async Task SendNotificationAsync<T>(DtoNotification<T> notification) where T : IEquatable<T>
    {
        _logger.LogTrace("{Method} ({notification})", nameof(SendNotificationAsync), notification);
        
        var pushUrl = BuildSendPushUrl();
        // A token with the pushapi scope is requested for every single send.
        var token = await _keycloakConnector.GetHardwareparameterTokenAsync(Scopes);
        
        DtoPushResult result;
        // Only configuration exceptions are wrapped with a user-facing message; any other
        // exception from the post propagates unchanged and no registrations are cleaned up.
        try
        {
            result = await _httpConnect.PostAndReceiveAsync<DtoNotification<T>, DtoPushResult>(
                pushUrl, token, notification);
        }
        catch (AlvedorServerConfigurationException ex)
        {
            throw new AlvedorServerConfigurationException(
                "Fehler beim Versand der Push-Benachrichtigung. Wenden Sie sich an den Support.", ex);
        }

        // Stays empty on success, and RemoveUngueltigeEmpfaengerAsync is still called with it.
        var ungueltigeEmpfaenger = new List<DtoEmpfaenger>();
        if (!result.Success)
        {
            foreach (var fehlermeldung in result.Fehlermeldungen)
            {
                _logger.LogWarning(
                    "Fehler beim Versand der Push-Benachrichtigung {deviceType}-{registrationId}:{fehler}",
                    fehlermeldung.DeviceType, fehlermeldung.RegistrationId, fehlermeldung.Fehler);

                // Failures without RemoveRegistration are only logged; the registration stays and
                // will be tried again on the next send.
                if (fehlermeldung.RemoveRegistration)
                    ungueltigeEmpfaenger.Add(new DtoEmpfaenger
                    {
                        DeviceType = fehlermeldung.DeviceType, RegistrationId = fehlermeldung.RegistrationId
                    });
            }
        }

        await RemoveUngueltigeEmpfaengerAsync(ungueltigeEmpfaenger);
    }

    private async Task<string> BuildAktivitaetNotificationSubjectAsync(int aktivitaetId)
    {
        _logger.LogTrace("{Method} ({aktivitaetenId})", nameof(BuildAktivitaetNotificationSubjectAsync), aktivitaetId);

        var betreff = await _ctx.WflowAktivitaeten
            .Where(a => a.AktivitaetenId == aktivitaetId)
            .Select(a => a.Betreff).FirstOrDefaultAsync();

        // Example: id 42 with subject "Besprechung" gives "#[42] - Besprechung", passed through
        // Truncate(255); a missing or empty subject gives just "#[42]".
        return string.IsNullOrEmpty(betreff) ? $"#[{aktivitaetId}]" : $"#[{aktivitaetId}] - {betreff}".Truncate(255);
    }

    private async Task<string> BuildTerminNotificationSubjectAsync(int terminId)
    {
        _logger.LogTrace("{Method} ({terminId})", nameof(BuildTerminNotificationSubjectAsync), terminId);

        var termin = await _ctx.MontStrgTermine
            .Where(t => t.TerminId == terminId)
            .Select(a => new { a.Kurzbezeichnung, a.TerminVon }).FirstOrDefaultAsync();

        // A missing appointment or empty Kurzbezeichnung yields "#17" for id 17; otherwise
        // TerminVon is formatted by the interpolation's default string conversion, then ": " and
        // the short name follow.
        return termin is null || string.IsNullOrEmpty(termin.Kurzbezeichnung)
            ? $"#{terminId}"
            : $"{termin.TerminVon}: {termin.Kurzbezeichnung}".Truncate(255);
    }

    private async Task<string> BuildAuftragEntzogenNotificationSubjectAsync(string montageauftragNr)
    {
        _logger.LogTrace("{Method} ({montageauftragNr})", nameof(BuildAuftragEntzogenNotificationSubjectAsync),
            montageauftragNr);

        var betreff = await _ctx.MontJourn
            .Where(m => m.Montageauftragsnummer == montageauftragNr).Select(m => m.Betreff).FirstOrDefaultAsync();

        // Example: order "A1" with subject "Dach" gives "Auftrag entzogen: A1 - Dach"; without a
        // subject the suffix is dropped. The whole string, order number included, is passed to
        // Truncate(255).
        return ($"Auftrag entzogen: {montageauftragNr}" +
                $"{(string.IsNullOrEmpty(betreff) ? string.Empty : $" - {betreff}")}").Truncate(255);
    }

    private async Task<string> BuildNeuerAuftragNotificationSubjectAsync(string montageauftragNr)
    {
        _logger.LogTrace("{Method} ({montageauftragNr})", nameof(BuildNeuerAuftragNotificationSubjectAsync),
            montageauftragNr);

        var betreff = await _ctx.MontJourn
            .Where(m => m.Montageauftragsnummer == montageauftragNr).Select(m => m.Betreff).FirstOrDefaultAsync();

        // Same scheme as for withdrawn orders, with the prefix "Neuer Auftrag: ".
        return ($"Neuer Auftrag: {montageauftragNr}" +
                $"{(string.IsNullOrEmpty(betreff) ? string.Empty : $" - {betreff}")}").Truncate(255);
    }

    private async Task RemoveUngueltigeEmpfaengerAsync(IEnumerable<DtoEmpfaenger> ungueltigeEmpfaenger)
    {
        _logger.LogTrace("{Method} ({@ungueltigeEmpfaenger})", nameof(RemoveUngueltigeEmpfaengerAsync),
            ungueltigeEmpfaenger);

        var expressionStarter = PredicateBuilder.New<LogNotificationRegistrations>();

        // Builds one Or term per reported recipient, matching on device type and registration id
        // together; DeviceType is cast to int on both sides so the underlying numbers are
        // compared. The match is not limited to the current user.
        expressionStarter = ungueltigeEmpfaenger.Aggregate(expressionStarter, (current, empfaenger) =>
            current.Or(registration => (int)registration.DeviceType == (int)empfaenger.DeviceType &&
                                       registration.RegistrationId == empfaenger.RegistrationId));

        // AsExpandable lets the LinqKit predicate be expanded so Entity Framework can translate it
        // to SQL; only the ids are loaded.
        var ids = await _ctx.LogNotificationRegistrations.AsExpandable()
            .Where(expressionStarter)
            .Select(registration => registration.Id)
            .ToListAsync();

        // Nothing to delete when no stored registration matches the reported recipients.
        if (!ids.Any())
            return;

        // Stub entities that carry only the key are marked deleted, so the full rows never have to
        // be loaded.
        _ctx.LogNotificationRegistrations.RemoveRange(ids.Select(i => new LogNotificationRegistrations { Id = i }));
        // A failed delete is logged and swallowed, so cleanup never makes an otherwise completed
        // send fail.
        try
        {
            await _ctx.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Fehler beim Entfernen ungültiger Empfänger {message}", ex.Message);
        }
    }

    private async Task<IEnumerable<DtoEmpfaenger>> GetEmpfaengerAsync(IEnumerable<string> empfaengerKuerzel,
        AppClientId appClientId)
    {
        _logger.LogTrace("{Method} ({empfaengerKuerzel}, {appClientId})", nameof(GetEmpfaengerAsync),
            empfaengerKuerzel, appClientId);

        // Contains on the list of short names becomes an IN filter; a recipient with several
        // devices yields several entries, one without any registration yields none.
        return await _ctx.LogNotificationRegistrations
            .Where(l => empfaengerKuerzel.Contains(l.Anmeldekuerzel))
            .Where(l => l.AppClientId == appClientId)
            .Select(l => new DtoEmpfaenger
            {
                DeviceType = l.DeviceType,
                RegistrationId = l.RegistrationId,
                AppClientId = l.AppClientId
            })
            .ToListAsync();
    }
    
    private string BuildSendPushUrl()
    {
        _logger.LogTrace("{Method} ()", nameof(BuildSendPushUrl));
        
        // Falls back to the target name "alvedor-pushsrv" when CentralTargets:AlvedorPush is not
        // configured.
        var alvedorPushTarget = _configuration.GetValue("CentralTargets:AlvedorPush", "alvedor-pushsrv")!;
        // The target replaces the {0} placeholder of the configured template, or of
        // SendPushUrlTemplate when none is set; configuration is read on every send.
        return string.Format(_configuration.GetValue("CentralTargets:PushUrlTemplate", SendPushUrlTemplate)!, alvedorPushTarget);
    }
    
    /// <summary>
    /// Default template used when CentralTargets:PushUrlTemplate is missing; {0} receives the push
    /// target name.
    /// </summary>
    private const string SendPushUrlTemplate = "https://identity.example/relay/{0}/api/push/SendNotification";
    /// <summary>
    /// Scope requested for the token that authorizes calls to the push server.
    /// </summary>
    private const string Scopes = "pushapi";
}
