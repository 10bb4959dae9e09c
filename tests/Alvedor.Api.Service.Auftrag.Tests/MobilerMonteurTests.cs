/*
 * The mobile fitter tests share a host that ErstelleHostAsync fills with two users and three
 * orders that differ in main fitter and status. The first test checks which orders the list,
 * single load and sync load return for MON. The second test seeds signature and certificate
 * attachments, saves the completion data, and reports the order back. It then reloads the order
 * with its attachments and logs to check fields, remaining attachments and log entries. Both tests
 * call the service as a given user, and that user decides whether a call is allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Alvedor.Api.Service.Auftrag.Tests;

/// <summary>
/// Der mobile Monteur: seine Auftragsliste (an ihn als Hauptmonteur an den mob. Monteur ausgegeben) und der Abschluss eines Auftrags
/// mit den Unterschriften von Kunde und Monteur (Abschlussinfos, Rückmeldung, Logbuch).
/// </summary>
public sealed class MobilerMonteurTests
{
    /// <summary>
    /// The caller owns the returned host and must dispose it; both tests do this with using.
    /// </summary>
    private static async Task<AuftragTestHost> ErstelleHostAsync()
    {
        var host = new AuftragTestHost();
        // User 11 is MON and user 12 is KOLLEGE; the orders refer to them by number through
        // Hauptmonteur.
        await host.AddBenutzerAsync(11, "MON", 11);
        await host.AddBenutzerAsync(12, "KOLLEGE", 12);
        // Only order 1 is both issued to the mobile fitter and assigned to MON. Order 2 belongs to
        // KOLLEGE, and order 3 is only in status Erzeugt.
        await host.SeedAsync(ctx => ctx.MontJourn.AddRange(
            new MontJournMobilerMonteur { MontJournId = 1, Montageauftragsnummer = "MA-1", Betreff = "Heizung entlüften", Status = Status.AnMobMonteurAusgegeben, Hauptmonteur = 11, PlanStunden = 2.5m, MOBStatus = MobStatus.Abgeholt },
            new MontJournMobilerMonteur { MontJournId = 2, Montageauftragsnummer = "MA-2", Betreff = "Kollege", Status = Status.AnMobMonteurAusgegeben, Hauptmonteur = 12 },
            new MontJournMobilerMonteur { MontJournId = 3, Montageauftragsnummer = "MA-3", Betreff = "noch in Vorbereitung", Status = Status.Erzeugt, Hauptmonteur = 11 }));
        return host;
    }

    [Fact]
    public async Task AuftragslisteEnthaeltNurDieAnDenMonteurAusgegebenenAuftraege()
    {
        using var host = await ErstelleHostAsync();

        // ToList materializes the result so that Assert.Single and the tuple comparison work on a
        // fixed list.
        var auftraege = (await host.RunAsync<IMobilerMonteurService, IEnumerable<DtoMobilerMonteurAuftragInfo>>("MON", s => s.LoadAuftragInfosAsync())).ToList();

        // A single entry shows that the list filters both by main fitter (order 2 is excluded) and
        // by status (order 3 is excluded).
        var auftrag = Assert.Single(auftraege);
        // Comparing one tuple checks all five fields in a single assertion.
        Assert.Equal((1, "MA-1", "Heizung entlüften", 2.5m, Status.AnMobMonteurAusgegeben),
            (auftrag.MontageauftragId, auftrag.MontageauftragNummer, auftrag.Betreff, auftrag.Planstunden, auftrag.Status));
        // einzeln geladen wird auch ein fremder Auftrag; ein unbekannter ist ein Fehler
        Assert.Equal("MA-2", Assert.Single(await host.RunAsync<IMobilerMonteurService, IEnumerable<DtoMobilerMonteurAuftragInfo>>("MON", s => s.LoadAuftragInfosAsync(2))).MontageauftragNummer);
        // Id 99 does not exist, and loading an unknown order throws AlvedorDataException instead
        // of returning an empty list.
        await Assert.ThrowsAsync<AlvedorDataException>(() => host.RunAsync<IMobilerMonteurService, IEnumerable<DtoMobilerMonteurAuftragInfo>>("MON", s => s.LoadAuftragInfosAsync(99)));
        // die Details zum Abgleich
        Assert.Equal("Heizung entlüften", (await host.RunAsync<IMobilerMonteurService, DtoMobilerMonteurAuftragInfoKomplett>("MON", s => s.LoadMontageauftragForSyncAsync(1))).Betreff);
    }

    [Fact]
    public async Task AbschlussMitUnterschriftenMeldetDenAuftragZurueck()
    {
        using var host = await ErstelleHostAsync();
        // die Unterschriften (und ihre Zertifikate) hat der mob. Monteur schon übertragen
        await host.SeedAsync(ctx => ctx.MontJournBase64Items.AddRange(
            new MontJournBase64Items { MontJournId = 1, Art = (int)AnhangArt.UnterschriftKunde, ItemBase64 = "S3VuZGU=", ItemDateiname = "kunde.png", UebertragungsArt = -1 },
            new MontJournBase64Items { MontJournId = 1, Art = (int)AnhangArt.UnterschriftMonteur, ItemBase64 = "TW9udGV1cg==", ItemDateiname = "monteur.png", UebertragungsArt = -1 },
            new MontJournBase64Items { MontJournId = 1, Art = (int)AnhangArt.Unterschrift_Kunde_Zertifikat, ItemBase64 = "WmVydGlmaWthdA==", ItemDateiname = "kunde.cer", UebertragungsArt = -1 }));
        // The same completion object is used for both the refused call and the successful call.
        var abschluss = new DtoMobilerMonteurAuftragAbschluss
        {
            AbschlussArt = Abschlussart.Erledigt, AusgefuehrteArbeiten = "Heizkörper entlüftet", FolgeauftragBemerkung = "Pumpe tauschen", FolgeauftragPlanstunden = 1.5m
        };

        // nur der Hauptmonteur schließt ab
        await Assert.ThrowsAsync<AlvedorInvalidOperationException>(() => host.RunAsync<IMobilerMonteurService, DateTime>("KOLLEGE", s => s.SaveMontageauftragAbschlussinfosAsync(1, abschluss)));
        // KOLLEGE's refused attempt comes first, so this successful save by MON also shows that
        // the refusal changed nothing that blocks it.
        await host.RunAsync<IMobilerMonteurService, DateTime>("MON", s => s.SaveMontageauftragAbschlussinfosAsync(1, abschluss));
        // Reporting back follows the saved completion data; the checks below depend on both steps.
        await host.RunAsync<IMobilerMonteurService>("MON", s => s.SetMontageauftragRueckgemeldetAsync(1));

        // Base64Items and MobLogs are included so that the attachments and log entries can be
        // checked on the reloaded order.
        var auftrag = await host.QueryAsync(ctx => ctx.MontJourn.Include(m => m.Base64Items).Include(m => m.MobLogs).SingleAsync(m => m.MontJournId == 1));
        // EditUser is MON, the user of the last successful calls.
        Assert.Equal((Status.Rueckgemeldet, MobStatus.Rueckgemeldet, Abschlussart.Erledigt, "Heizkörper entlüftet", "Pumpe tauschen", 1.5m, "MON"),
            (auftrag.Status, auftrag.MOBStatus, auftrag.AuftrErledigt, auftrag.AuftrAusgefArb, auftrag.FolgeauftragBeschreibung, auftrag.FolgeauftragPlanstunden, auftrag.EditUser));
        // die Unterschriften bleiben für den Montagebericht, die Zertifikate werden beim Rückmelden gelöscht
        Assert.Equal([(int)AnhangArt.UnterschriftKunde, (int)AnhangArt.UnterschriftMonteur], auftrag.Base64Items.Select(i => i.Art ?? 0).OrderBy(a => a));
        // Exactly three log entries are expected, ordered by Id, with these status values after
        // each step.
        Assert.Equal([(short?)0, (short?)400, (short?)500], auftrag.MobLogs.OrderBy(l => l.Id).Select(l => l.LogMOBStatusNachher));
        // ein zurückgemeldeter Auftrag ist nicht mehr beim mob. Monteur
        await Assert.ThrowsAsync<AlvedorInvalidOperationException>(() => host.RunAsync<IMobilerMonteurService>("MON", s => s.SetMontageauftragRueckgemeldetAsync(1)));
    }
}
