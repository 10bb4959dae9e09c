using System;
using System.Linq;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Model.Values.Push;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Push.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Alvedor.Api.Service.Connect.Tests;

/// <summary>
/// Wie die Benachrichtigungsjobs: der Dienst findet, was seit dem letzten Lauf neu ist; PushService sendet es nur mit Lizenz.
/// </summary>
[Collection(ConnectCollection.Name)]
public sealed class NotificationTests(ConnectServers servers)
{
    /// <summary>
    /// Fixed reference time: the seeded due times are relative to it, so the results don't depend
    /// on the clock.
    /// </summary>
    private static readonly DateTime Jetzt = new(2025, 3, 10, 9, 0, 0);

    [Fact]
    public async Task AktivitaetenFaelligSeitDemLetztenLaufWerdenGepusht()
    {
        using var host = PushHost("push-aktivitaet");
        await host.SeedAsync(ctx =>
        {
            Registrieren(ctx, AppClientId.BnApp);
            // Activity 1 was due an hour before Jetzt, 2 becomes due an hour after it, and 3 was
            // due two hours before but is done.
            ctx.WflowAktivitaeten.AddRange(Aktivitaet(1, Jetzt.AddHours(-1)), Aktivitaet(2, Jetzt.AddHours(1)), Aktivitaet(3, Jetzt.AddHours(-2), erledigt: true));
        });

        // Only 1 qualifies at Jetzt, because 2 is not yet due and 3 is done.
        Assert.Equal(new[] { 1 }, await AktivitaetenAsync(host, Jetzt)); // erster Lauf: alles Fällige (der Job sendet dann nicht)
        // A second call at the same time finds nothing new since the previous call.
        Assert.Empty(await AktivitaetenAsync(host, Jetzt));
        // Two hours later activity 2 is due, while 1 is not reported again.
        var neue = await AktivitaetenAsync(host, Jetzt.AddHours(2)); // Nr. 2 ist inzwischen fällig
        Assert.Equal(new[] { 2 }, neue);

        // Senden: PushService holt das Token mit den Daten der Lizenz, und der Lizenzserver-Ersatz verweigert sie
        await Assert.ThrowsAnyAsync<InvalidOperationException>(() =>
            host.RunAsync<IPushService, bool>(async push => { await push.SendNeueAktivitaetNachrichtAsync(2, ["MAX"]); return true; }));
        // An empty list for this test's target shows that nothing reached the relay.
        Assert.Empty(await PushesAsync("push-aktivitaet"));
    }

    [Fact]
    public async Task NeueUndEntzogeneAuftraegeSeitDemLetztenLaufWerdenGepusht()
    {
        using var host = PushHost("push-auftrag");
        await host.SeedAsync(ctx =>
        {
            // MA-1 is closed, and its main fitter is personnel number 7, which is linked to user
            // MAX.
            Registrieren(ctx, AppClientId.KandA);
            ctx.Personal.Add(new Personal { PersonalNr = 7, BenutzerId = "MAX" });
            ctx.MontJourn.Add(new MontJournProjekt { Montageauftragsnummer = "MA-1", Status = Status.Geschlossen, Hauptmonteur = 7 });
        });

        var (neue, entzogene) = await AuftraegeAsync(host);
        Assert.Equal(new[] { "MA-1" }, neue);
        Assert.Empty(entzogene);
        (neue, entzogene) = await AuftraegeAsync(host);
        Assert.Empty(neue.Concat(entzogene));

        // Moving MA-1 to fitter 8 and logging the withdrawal should make it a withdrawn order,
        // while MA-2, newly assigned to 7, should be a new one.
        await host.SeedAsync(ctx =>
        {
            var ma1 = ctx.MontJourn.Single(m => m.Montageauftragsnummer == "MA-1");
            ma1.Hauptmonteur = 8;
            ctx.MontJournMobLog.Add(new MontJournMobLog { MontJournId = ma1.MontJournId, LogEintrag = "Auftragsentzug im Hauptsystem", LogMOBStatusNachher = 0 });
            ctx.MontJourn.Add(new MontJournProjekt { Montageauftragsnummer = "MA-2", Status = Status.Geschlossen, Hauptmonteur = 7, Betreff = "Heizung" });
        });
        (neue, entzogene) = await AuftraegeAsync(host);
        Assert.Equal(new[] { "MA-2" }, neue);
        Assert.Equal(new[] { "MA-1" }, entzogene);

    }

    [Fact]
    public async Task TermineMitWiedervorlageZumZeitpunktWerdenFuerBenutzerUndPersonalnummerGefunden()
    {
        using var host = PushHost("push-termin");
        await host.SeedAsync(ctx =>
        {
            Registrieren(ctx, AppClientId.BnApp);
            ctx.Personal.Add(new Personal { PersonalNr = 7, BenutzerId = "MAX" });
            // Appointment 1 names MAX directly, and 2 names personnel number "7" as an employee,
            // which belongs to MAX. Appointment 3 names OTTO, who has no registration or personnel
            // record here, so only 1 and 2 are expected.
            ctx.MontStrgTermine.AddRange(Termin(1, "MAX", Persart.Person), Termin(2, "7", Persart.Mitarbeiter), Termin(3, "OTTO", Persart.Person));
        });

        var termine = await host.RunAsync<ITerminNotificationService, System.Collections.Generic.IEnumerable<Dto.Push.DtoNotificationInfo<int>>>(
            s => s.GetTerminNotificationsAsync(Jetzt));
        // Order() keeps the check independent of the service's result order.
        Assert.Equal(new[] { 1, 2 }, termine.Select(n => n.Id).Order());
    }

    /// <summary>
    /// Every appointment has its follow-up set for exactly Jetzt and one person entry of the given
    /// number and kind.
    /// </summary>
    private static MontStrgTermine Termin(int id, string persNr, Persart persArt) => new()
    {
        TerminId = id, Kurzbezeichnung = $"Termin {id}", WV = true, WVDatum = Jetzt, MontStrgPers = { new MontStrgPers { PersNr = persNr, PersArt = persArt } }
    };

    private ConnectTestHost PushHost(string pushTarget) => new(servers, pushTarget: pushTarget);

    /// <summary>
    /// One registration for MAX; the app client depends on the test: BnApp for activities and
    /// appointments, KandA for orders.
    /// </summary>
    private static void Registrieren(IAlvedorContext ctx, AppClientId app)
        => ctx.LogNotificationRegistrations.Add(new LogNotificationRegistrations
        {
            Anmeldekuerzel = "MAX", RegistrationId = "reg-max", DeviceType = DeviceType.Google, AppClientId = app
        });

    /// <summary>
    /// The activity becomes due for MAX at the given time through its single user entry; erledigt
    /// selects the done status.
    /// </summary>
    private static WflowAktivitaeten Aktivitaet(int id, DateTime wiedervorlage, bool erledigt = false) => new WflowAktivitaetenSonstiges
    {
        AktivitaetenId = id,
        AnsprechpartnerId = null, // Vorgabe -1, in SQLite ein Fremdschlüssel
        Betreff = $"Aktivität {id}",
        Status = erledigt ? Model.Values.AktivitaetStatus.Erledigt : Model.Values.AktivitaetStatus.Offen,
        Users = { new WflowUsers { BenutzerId = "MAX", DatumWiederVorlage = wiedervorlage } }
    };

    private static async Task<int[]> AktivitaetenAsync(ConnectTestHost host, DateTime zeitpunkt)
        => (await host.RunAsync<IAktivitaetNotificationService, System.Collections.Generic.IEnumerable<Dto.Push.DtoNotificationInfo<int>>>(
            s => s.GetAktivitaetNotificationsAsync(zeitpunkt))).Select(n => n.Id).ToArray();

    /// <summary>
    /// Reduces both returned lists to their order numbers.
    /// </summary>
    private static async Task<(string[], string[])> AuftraegeAsync(ConnectTestHost host)
    {
        var (neue, entzogene) = await host.RunAsync<IAuftragNotificationService, (System.Collections.Generic.IEnumerable<Dto.Push.DtoNotificationInfo<string>>, System.Collections.Generic.IEnumerable<Dto.Push.DtoNotificationInfo<string>>)>(
            s => s.GetAuftragNotificationsAsync(string.Empty));
        return (neue.Select(n => n.Id).ToArray(), entzogene.Select(n => n.Id).ToArray());
    }

    private async Task<JsonArray> PushesAsync(string target)
        => await servers.Relay.GetFromJsonAsync<JsonArray>($"{servers.RelayUrl}relay/{target}/api/push");
}
