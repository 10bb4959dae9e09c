/*
 * Exercises the Projektampel services against a seeded test host. One test takes the project
 * filter through its default, a saved change and a reset, then checks the search. The other checks
 * that project info needs a read right. Service calls run under the user name passed to RunAsync,
 * while seeding goes straight to the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Projektampel;
using Alvedor.Api.Service.Dto.Projekte;
using Alvedor.Api.Service.Enums.ProjektampelEinstellungen;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Projektampel.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Xunit;

namespace Alvedor.Api.Service.Stammdaten.Tests;

/// <summary>
/// Projektampel: Projekte mit ihren Aktivitäten nach dem Projektfilter der Einstellungen (ohne erledigte, solange der Filter sie nicht zeigt).
/// </summary>
public sealed class ProjektampelTests
{
    [Fact]
    public async Task ProjekteNachFilterFolgenDenEinstellungen()
    {
        using var host = new StammdatenTestHost();
        await host.SeedAsync(ctx =>
        {
            // P-2 begins today and P-1 in ten days, so sorting by Beginn puts P-2 first.
            ctx.Projekt.AddRange(
                new Projekt { ProjNr = "P-1", ProjBezeichnung = "Neubau Halle", Beginn = DateTime.Today.AddDays(10) },
                new Projekt { ProjNr = "P-2", ProjBezeichnung = "Umbau Büro", Beginn = DateTime.Today });
            // P-1 gets one open and one done activity, both with Kennzeichen "A". P-2 gets only a
            // done one without Kennzeichen, which keeps it out of the default filter and out of
            // the search.
            ctx.WflowAktivitaeten.AddRange(
                Aktivitaet("P-1", AktivitaetStatus.Offen, "A"),
                Aktivitaet("P-1", AktivitaetStatus.Erledigt, "A"),
                Aktivitaet("P-2", AktivitaetStatus.Erledigt, null));
        });

        // With the default filter, done activities are hidden. P-1 counts 1, and P-2, left with no
        // activity, does not appear at all.
        Assert.Equal([("P-1", 1)], await ProjekteAsync(host));

        var einstellungen = await host.RunAsync<IProjektampelEinstellungService, Dto.Allgemein.DtoGrunddatenTransfer<DtoEinstellungen>>("ADMIN", s => s.LoadEinstellungenAsync());
        // Before any change, the defaults are 7 warning days and 08:00 as the follow-up time.
        Assert.Equal((7, new TimeSpan(8, 0, 0)), (einstellungen.Grunddaten.WarnungBeiTagen, einstellungen.Grunddaten.DefaultWiedervorlageUhrzeit));
        einstellungen.Grunddaten.ProjektFilter.AktivitaetMitErledigt = true;
        einstellungen.Grunddaten.ProjektFilter.ProjektSortierung = ProjektSortierung.Beginn;
        await host.RunAsync<IProjektampelEinstellungService, long>("ADMIN", s => s.SaveEinstellungenAsync(einstellungen.Id, einstellungen.Grunddaten));

        // mit erledigten, nach Projektbeginn sortiert
        Assert.Equal([("P-2", 1), ("P-1", 2)], await ProjekteAsync(host));

        // Resetting the project-related filters brings back the output that was checked before the
        // settings were saved.
        await host.RunAsync<IProjektampelEinstellungService, Dto.Allgemein.DtoGrunddatenTransfer<DtoEinstellungen>>("ADMIN", s => s.ResetEinstellungen(FiltereinstellungArt.ProjektbezogeneFilter, true));
        Assert.Equal([("P-1", 1)], await ProjekteAsync(host));

        // Die Suche findet Projekte mit Projektampel-Aktivitäten (Kennzeichen), unabhängig vom Filter
        var suche = await host.RunAsync<IProjektampelService, IEnumerable<DtoSearchResultProjektampel>>("ADMIN", s => s.SearchAsync("Halle"));
        // The count of 2 includes the done activity, although the filter was just reset to hide
        // done activities.
        Assert.Equal([("P-1", 2)], suche.Select(p => (p.ProjNr, p.AnzahlAktivitaeten)));
        Assert.Empty(await host.RunAsync<IProjektampelService, IEnumerable<DtoSearchResultProjektampel>>("ADMIN", s => s.SearchAsync("Büro")));
    }

    [Fact]
    public async Task ProjektInfosVerlangenDasProjektrecht()
    {
        using var host = new StammdatenTestHost();
        // MAX is created without any rights, so only ADMIN can read the project.
        await host.AddBenutzerAsync(7, "MAX");
        await host.SeedAsync(ctx => ctx.Projekt.Add(new Projekt { ProjNr = "P-1", ProjBezeichnung = "Neubau Halle" }));

        Assert.Equal("Neubau Halle", (await host.RunAsync<IProjektService, DtoProjektInfo>("ADMIN", s => s.LoadProjektInfosAsync("P-1"))).Bezeichnung);
        // ohne Leserecht auf Projekte keine Projektdetails
        await Assert.ThrowsAsync<AlvedorMissingRightsException>(() => host.RunAsync<IProjektService, DtoProjektInfo>("MAX", s => s.LoadProjektInfosAsync("P-1")));
    }

    /// <summary>
    /// Builds a project activity keyed by VorgangsNr. As the search expectations show, a null
    /// kennzeichen keeps its project out of SearchAsync.
    /// </summary>
    private static WflowAktivitaetenProjekt Aktivitaet(string projNr, AktivitaetStatus status, string kennzeichen) => new()
    {
        Vorgang = AktivitaetVorgangsart.Projekt,
        VorgangsNr = projNr,
        Betreff = "Abnahme",
        EigentuemerId = "ADMIN",
        Status = status,
        ProjektAmpelKennzeichen = kennzeichen
    };

    /// <summary>
    /// Reduces each result to (ProjNr, AnzahlAktivitaeten) and keeps the order the service
    /// returned, so the assertions also check sorting.
    /// </summary>
    private static async Task<List<(string, int)>> ProjekteAsync(StammdatenTestHost host)
        => (await host.RunAsync<IProjektampelService, IEnumerable<DtoProjektNachFilter>>("ADMIN", s => s.LoadProjekteNachFilterAsync()))
            .Select(p => (p.ProjNr, p.AnzahlAktivitaeten)).ToList();
}
