/*
 * Tests activities through the Aktivitaeten, Aktivitaetenverwaltung, search, link and
 * caller-lookup services on a seeded host. The host holds one activity kind, two addresses, and
 * two users besides ADMIN, one with rights and one without. Activities are created through the
 * service as a given user. They are then read back by direct queries or by search and count calls,
 * whose results depend on the calling user's rights. The caller test adds a phone contact to the
 * main address and checks which activities the lookup collects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;
using Alvedor.Api.Service.Dto.HalloPetra;
using Alvedor.Api.Service.Enums.Aktivitaeten;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Alvedor.Api.Service.Services.HalloPetra.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Alvedor.Api.Service.Stammdaten.Tests;

public sealed class AktivitaetTests
{
    /// <summary>
    /// Activity with KUNDE1 as both Vorgang and main address, using the seeded kind 1 and open
    /// status; callers change AdrNrGes to separate the two.
    /// </summary>
    private static DtoAktivitaetBase Aktivitaet(string betreff, string eigentuemer) => new()
    {
        Vorgang = AktivitaetVorgangsart.Adresse,
        VorgangsNr = "KUNDE1",
        AdrNrGes = "KUNDE1",
        ArtId = 1,
        Betreff = betreff,
        EigentuemerId = eigentuemer,
        Status = AktivitaetStatus.Offen
    };

    private static async Task<StammdatenTestHost> HostMitStammdatenAsync()
    {
        var host = new StammdatenTestHost();
        await host.SeedAsync(ctx =>
        {
            // Kind 1 is the kind every test activity refers to; it has no appointment part.
            ctx.WflowArten.Add(new WflowArten { ArtId = 1, Art = "Rückruf", TerminAktivitaet = ArtTerminAktivitaet.Keine });
            ctx.AdrAdressen.AddRange(new AdrAdressen { AdrNrGes = "KUNDE1", Name = "Kunde" }, new AdrAdressen { AdrNrGes = "MIETER1", Name = "Mieter" });
        });
        // MAX darf Aktivitäten anlegen und suchen, aber nicht die Aktivitäten anderer sehen
        await host.AddBenutzerAsync(7, "MAX", (Recht.Aktivitaeten, RechtLevel.Schreiben), (Recht.AktivitaetenSuche, RechtLevel.Lesen));
        // The user added as 8 gets no rights at all.
        await host.AddBenutzerAsync(8, "OTTO");
        return host;
    }

    [Fact]
    public async Task AktivitaetWirdAngelegtVerknuepftUndGefunden()
    {
        using var host = await HostMitStammdatenAsync();

        var id = await host.RunAsync<IAktivitaetenService, int>("ADMIN", s => s.AddAktivitaetAsync(Aktivitaet("Heizung prüfen", "ADMIN")));
        var andere = await host.RunAsync<IAktivitaetenService, int>("ADMIN", s => s.AddAktivitaetAsync(Aktivitaet("Rechnung klären", "ADMIN")));
        // Adds MIETER1 as an additional address of the first activity only.
        await host.RunAsync<IAktivitaetenService, int>("ADMIN", s => s.AddZusatzadresseAsync(id, "MIETER1", "Mieter"));

        var zusatz = await host.QueryAsync(ctx => ctx.WflowAdressen.Where(a => a.AktivitaetenId == id).Select(a => a.AdrNrGes).ToListAsync());
        // The additional-address table holds only MIETER1 for this activity, not the main address
        // KUNDE1.
        Assert.Equal(["MIETER1"], zusatz);

        var gefunden = await host.RunAsync<IAktivitaetenverwaltungSucheService, IEnumerable<DtoAktivitaetSearchResult>>("ADMIN",
            s => s.SearchAsync(new DtoAktivitaetenverwaltungSuche { Suchbegriff = "Heizung", Filtertyp = AktivitaetenverwaltungSucheStatusFiltertyp.Alle }));
        // Only the first activity has Heizung in its subject, so the search returns just its id.
        Assert.Equal([id], gefunden.Select(a => a.AktivitaetenId));
        // geladen wird sie auch mit leeren Benutzerfeldern
        Assert.Equal("Heizung prüfen", (await host.RunAsync<IAktivitaetenverwaltungService, DtoAktivitaet>("ADMIN", s => s.LoadAktivitaetAsync(id))).Betreff);

        // Filter "adrges:" über die Hauptadresse findet beide, die Anzahl zählt sie als offen
        var anzahl = await host.RunAsync<IAktivitaetenverwaltungSucheService, DtoAktivitaetSearchResultAnzahlen>("ADMIN",
            s => s.CountAsync(new DtoSucheBase { Suchbegriff = "adrges:KUNDE1" }));
        // Both activities are open, so none count as erledigt. The two created ids also have to
        // differ.
        Assert.Equal((2, 0), (anzahl.Offen, anzahl.Erledigt));
        Assert.NotEqual(id, andere);

        // Eine Aktivität kann nicht mit sich selbst verknüpft werden
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => host.RunAsync<IAktivitaetenVerknuepfungService, string>("ADMIN", s => s.AddVerknuepfungAsync(id, id)));
    }

    [Fact]
    public async Task RechteBestimmenAnlegenUndSichtbarkeit()
    {
        using var host = await HostMitStammdatenAsync();
        await host.RunAsync<IAktivitaetenService, int>("ADMIN", s => s.AddAktivitaetAsync(Aktivitaet("Heizung ADMIN", "ADMIN")));
        // The user added as 7 creates an activity owned by that same user, which it is allowed to
        // do with its write right.
        var eigene = await host.RunAsync<IAktivitaetenService, int>("MAX", s => s.AddAktivitaetAsync(Aktivitaet("Heizung MAX", "MAX")));

        // ohne Recht auf Aktivitäten kein Anlegen
        await Assert.ThrowsAsync<AlvedorMissingRightsException>(() => host.RunAsync<IAktivitaetenService, int>("OTTO", s => s.AddAktivitaetAsync(Aktivitaet("Heizung OTTO", "OTTO"))));

        // ohne Recht auf die Aktivitäten anderer findet MAX nur seine eigene, OTTO ohne Suchrecht nichts
        var suche = new DtoAktivitaetenverwaltungSuche { Suchbegriff = "Heizung", Filtertyp = AktivitaetenverwaltungSucheStatusFiltertyp.Offen };
        // With the Offen filter, user 7 may search but has no right on others' activities, so
        // ADMIN's Heizung activity is missing from the result.
        var max = await host.RunAsync<IAktivitaetenverwaltungSucheService, IEnumerable<DtoAktivitaetSearchResult>>("MAX", s => s.SearchAsync(suche));
        Assert.Equal([eigene], max.Select(a => a.AktivitaetenId));
        var otto = await host.RunAsync<IAktivitaetenverwaltungSucheService, IEnumerable<DtoAktivitaetSearchResult>>("OTTO",
            s => s.SearchAsync(new DtoAktivitaetenverwaltungSuche { Suchbegriff = "Heizung" }));
        // User 8 has no search right, and the expected result is an empty list rather than an
        // exception.
        Assert.Empty(otto);
        var admin = await host.RunAsync<IAktivitaetenverwaltungSucheService, IEnumerable<DtoAktivitaetSearchResult>>("ADMIN",
            s => s.SearchAsync(new DtoAktivitaetenverwaltungSuche { Suchbegriff = "Heizung" }));
        // ADMIN sees both Heizung activities, the one ADMIN owns and the one user 7 owns.
        Assert.Equal(2, admin.Count());
    }

    [Fact]
    public async Task AnruferSiehtAuchDieAktivitaetenSeinerAdresseAlsVorgang()
    {
        using var host = await HostMitStammdatenAsync();
        // The phone number on this contact of KUNDE1 is what the caller lookup below matches.
        await host.SeedAsync(ctx => ctx.AdrKontakte.Add(new AdrKontakte { AdrNrGes = "KUNDE1", TelNrN = "0301234" }));
        var eigene = await host.RunAsync<IAktivitaetenService, int>("ADMIN", s => s.AddAktivitaetAsync(Aktivitaet("Heizung prüfen", "ADMIN")));
        // mit der Adresse KUNDE1 nur als Vorgang verknüpft, die Adresse der Aktivität ist eine andere
        var alsVorgang = Aktivitaet("Rechnung klären", "ADMIN");
        // The main address becomes MIETER1 while VorgangsNr stays KUNDE1, so this activity reaches
        // KUNDE1 only as its Vorgang.
        alsVorgang.AdrNrGes = "MIETER1";
        var verknuepft = await host.RunAsync<IAktivitaetenService, int>("ADMIN", s => s.AddAktivitaetAsync(alsVorgang));

        var anrufer = await host.RunAsync<IHalloPetraService, IEnumerable<DtoAnruferInformationen>>("ADMIN", s => s.LoadAnruferInformationAsync("0301234"));
        // The lookup yields a single caller entry whose activities include both: the one with
        // KUNDE1 as its address and the one with it as its Vorgang. The ids are sorted before
        // comparing because the service's order is not asserted.
        Assert.Equal([eigene, verknuepft], anrufer.Single().Aktivitaeten.Select(a => a.AktivitaetenId).Order());
    }
}
