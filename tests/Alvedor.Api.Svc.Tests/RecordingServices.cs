/*
 * A test double for the job services that records calls instead of doing work. Most recorded
 * methods append a line such as "Vorschau@default" to one shared queue; the suffix is the mandant
 * value from the query of the current HTTP request. The push senders append a line with the
 * recipients and no suffix. The three notification getters return fixed one-element results that
 * always name the single recipient "HB". Members outside the recorded set throw
 * NotSupportedException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Service.Dto.Push;
using Alvedor.Api.Service.Dto.Wartungswesen.Vorschau;
using Alvedor.Api.Service.Enums.Core;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Model.Values.Push;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Services.Push.Contracts;
using Alvedor.Api.Service.Services.ServiceConsole.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Vorschau.Contracts;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Alvedor.Api.Svc.Tests;

/// <summary>
/// Steht in den Tests für die Dienste der Jobs: schreibt jeden Aufruf mit dem Mandanten der Anfrage (<c>?mandant=</c>)
/// mit; die Benachrichtigungsdienste liefern je eine Benachrichtigung an "HB".
/// </summary>
public sealed class RecordingServices(IHttpContextAccessor accessor)
    : IUpdateService, IAktivitaetNotificationService, ITerminNotificationService, IAuftragNotificationService, IPushService,
      IServiceInfoWriteService, IWartungVorschauService, IMobilerMonteurArtikelsyncIndexService
{
    /// <summary>
    /// Lists exactly the eight interfaces that the class implements, in the order of its base list.
    /// </summary>
    public static readonly Type[] Services =
    [
        typeof(IUpdateService), typeof(IAktivitaetNotificationService), typeof(ITerminNotificationService), typeof(IAuftragNotificationService),
        typeof(IPushService), typeof(IServiceInfoWriteService), typeof(IWartungVorschauService), typeof(IMobilerMonteurArtikelsyncIndexService)
    ];

    /// <summary>
    /// One queue holds both the Record lines and the Push lines, so their relative order is kept.
    /// It also accepts enqueues from calls that run at the same time.
    /// </summary>
    private readonly ConcurrentQueue<string> _calls = new();

    /// <summary>
    /// Each read returns a new array snapshot, so a list that was already read is not changed by
    /// later calls.
    /// </summary>
    public IReadOnlyList<string> Calls => _calls.ToArray();

    private Task Record(string call)
    {
        // Example: with "?mandant=default" this gives "Update@default". Without an HttpContext or
        // a mandant parameter, the interpolated value is empty and the line is "Update@".
        _calls.Enqueue($"{call}@{accessor.HttpContext?.Request.Query["mandant"]}");
        return Task.CompletedTask;
    }

    /// <summary>
    /// Every notification has the subject "Neu" and the single recipient "HB". Only the Id varies,
    /// so tests can tell the calls apart.
    /// </summary>
    private static DtoNotificationInfo<T> Info<T>(T id) where T : IEquatable<T> => new() { Id = id, Betreff = "Neu", Empfaenger = ["HB"] };

    public Task StartUpdaterAsync() => Record("Update");

    public async Task<IEnumerable<DtoNotificationInfo<int>>> GetAktivitaetNotificationsAsync(DateTime timestamp)
    {
        await Record("Aktivitaeten");
        // The fixed Id 7 comes back in a push line. If a caller passes it on, this reads "Push
        // Aktivitaet 7 an HB".
        return [Info(7)];
    }

    public async Task<IEnumerable<DtoNotificationInfo<int>>> GetTerminNotificationsAsync(DateTime timestamp)
    {
        await Record("Termine");
        return [Info(8)];
    }

    public async Task<(IEnumerable<DtoNotificationInfo<string>> neueAuftraege, IEnumerable<DtoNotificationInfo<string>> entzogeneAuftraege)> GetAuftragNotificationsAsync(string mandant)
    {
        // The mandant appears twice: in the record name ("Auftraege(default)@default") and in the
        // ids, here "MA-default" for new orders and "MX-default" for withdrawn ones.
        await Record($"Auftraege({mandant})");
        return ([Info("MA-" + mandant)], [Info("MX-" + mandant)]);
    }

    public Task SendNeueAktivitaetNachrichtAsync(int aktivitaetId, IList<string> empfaengerKuerzel) => Push($"Aktivitaet {aktivitaetId}", empfaengerKuerzel);

    public Task SendNeuerTerminNachrichtAsync(int terminId, IList<string> empfaengerKuerzel) => Push($"Termin {terminId}", empfaengerKuerzel);

    public Task SendNeuerAuftragNachrichtAsync(string montageauftragNr, IList<string> empfaengerKuerzel) => Push($"Auftrag {montageauftragNr}", empfaengerKuerzel);

    public Task SendAuftragEntzogenNotificationAsync(string montageauftragNr, IList<string> empfaengerKuerzel) => Push($"Entzogen {montageauftragNr}", empfaengerKuerzel);

    private Task Push(string nachricht, IList<string> empfaenger)
    {
        // Recipients are joined with commas and no mandant is appended. Example: "Push Entzogen
        // MX-default an HB".
        _calls.Enqueue($"Push {nachricht} an {string.Join(",", empfaenger)}");
        return Task.CompletedTask;
    }

    public Task WriteMyInformationAsync(byte heartBeatInterval, IConfiguration configuration) => Record($"ServiceInfo({heartBeatInterval})");

    public Task BuildVorschauAsync() => Record("Vorschau");

    public Task RebuildIndexTablesAsync() => Record("Rebuild");

    /// <summary>
    /// The kataloge argument is ignored, so every call records the same "Clear" line.
    /// </summary>
    public Task ClearIndexTablesAsync(IList<string> kataloge = null) => Record("Clear");

    public Task BuildIndexTablesAsync() => Record("Build");

    /// <summary>
    /// This member and the ones below are not recorded; calling any of them throws.
    /// </summary>
    public Task<DtoUpdateInfoLegacy> GetUpdateInfoAsync(string versionText, ClientType clientType) => throw new NotSupportedException();

    public Task StartUpdaterManuallyAsync() => throw new NotSupportedException();

    public Task RegisterDeviceAsync(string registrationId, DeviceType deviceType, AppClientId appClientId) => throw new NotSupportedException();

    public Task UnregisterDeviceAsync(string registrationId) => throw new NotSupportedException();

    public Task<IEnumerable<DtoWartungVorschau>> LoadVorschauAsync(DtoWartungVorschauSelektion selektion) => throw new NotSupportedException();

    public Task FireRebuildOfIndexTablesAsync(IList<string> kataloge = null) => throw new NotSupportedException();
}
