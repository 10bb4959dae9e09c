/*
 * Checks the appointment right rules through ITerminRechtService, IRechtService and
 * ITerminService. Each test adds users with chosen right levels to a fresh test host and runs the
 * services as one of them. It then compares the boolean answers, the loaded levels or the stored
 * appointment rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Alvedor.Api.Service.Stammdaten.Tests;

/// <summary>Terminrechte: Lesen/Schreiben/Löschen verlangen beide Terminkalender-Rechte; ändern darf man eigene Termine, fremde nur mit eigenem Recht.</summary>
public sealed class TerminRechtTests
{
    /// <summary>
    /// An action is granted only when both calendar rights reach it. Schreiben with Schreiben
    /// allows reading and writing. Loeschen with only Lesen allows just reading. Kein on the
    /// personal calendar blocks everything, despite Loeschen on the other.
    /// </summary>
    [Theory]
    [InlineData(RechtLevel.Schreiben, RechtLevel.Schreiben, true, true, false)]
    [InlineData(RechtLevel.Loeschen, RechtLevel.Lesen, true, false, false)]
    [InlineData(RechtLevel.Kein, RechtLevel.Loeschen, false, false, false)]
    public async Task TerminkalenderRechteGeltenNurGemeinsam(RechtLevel personal, RechtLevel benutzer, bool lesen, bool schreiben, bool loeschen)
    {
        using var host = new StammdatenTestHost();
        await host.AddBenutzerAsync(7, "MAX", (Recht.AufrufPersonalterminkalenderHauptmenue, personal), (Recht.AufrufBenutzerterminkalenderHauptmenue, benutzer));

        // The three checks run in one RunAsync call and are packed into a tuple, so a single
        // Assert compares all of them.
        var ergebnis = await host.RunAsync<ITerminRechtService, (bool, bool, bool)>("MAX", async s =>
            (await s.AllowTerminLesenPersonalBenutzerAsync(), await s.AllowTerminSchreibenPersonalBenutzerAsync(), await s.AllowTerminLoeschenPersonalBenutzerAsync()));

        Assert.Equal((lesen, schreiben, loeschen), ergebnis);
    }

    [Fact]
    public async Task FremdeTermineAendertNurWerDasRechtHat()
    {
        using var host = new StammdatenTestHost();
        await host.AddBenutzerAsync(7, "MAX");
        await host.AddBenutzerAsync(8, "OTTO", (Recht.TerminenTerminAendernAllerNutzer, RechtLevel.Schreiben));

        // MAX has no extra right, yet may change appointments of his own user name but not OTTO's.
        // OTTO holds TerminenTerminAendernAllerNutzer at Schreiben, and both OTTO and ADMIN may
        // change MAX's.
        Assert.True(await host.RunAsync<ITerminRechtService, bool>("MAX", s => s.IsTerminAendernAllowedAsync("MAX")));
        Assert.False(await host.RunAsync<ITerminRechtService, bool>("MAX", s => s.IsTerminAendernAllowedAsync("OTTO")));
        Assert.True(await host.RunAsync<ITerminRechtService, bool>("OTTO", s => s.IsTerminAendernAllowedAsync("MAX")));
        Assert.True(await host.RunAsync<ITerminRechtService, bool>("ADMIN", s => s.IsTerminAendernAllowedAsync("MAX")));
        // die Stufen der erfragten Rechte nach ihrer Id
        Assert.Equal(new Dictionary<int, int> { [310] = 0, [483] = 20 }, await host.RunAsync<IRechtService, IDictionary<int, int>>("OTTO", s => s.LoadRechteAsync([Recht.Wartung_Allgemein, Recht.TerminenTerminAendernAllerNutzer])));
    }

    [Fact]
    public async Task TerminSpeichernLeertFelderUndPrueftDenErstellerFremderTermine()
    {
        using var host = new StammdatenTestHost();
        // Both calendar rights are set to Schreiben, which the first theory row shows is enough to
        // write.
        var kalender = new[] { (Recht.AufrufPersonalterminkalenderHauptmenue, RechtLevel.Schreiben), (Recht.AufrufBenutzerterminkalenderHauptmenue, RechtLevel.Schreiben) };
        await host.AddBenutzerAsync(7, "MAX", 7, kalender);
        await host.SeedAsync(ctx =>
        {
            ctx.MontStrgTermine.AddRange(
                new MontStrgTermine { TerminId = 1, Kurzbezeichnung = "Eigener", Beschreibung = "alt", CreateUser = "MAX", TerminVon = DateTime.Today, TerminBis = DateTime.Today },
                new MontStrgTermine { TerminId = 2, Kurzbezeichnung = "Fremder", CreateUser = "OTTO", TerminVon = DateTime.Today, TerminBis = DateTime.Today });
            // Appointment 1 has the Mitarbeiter with PersNr "7" as participant, and appointment 2
            // only the Person OTTO. The DTO built below therefore matches the participants of 1
            // but not those of 2.
            ctx.MontStrgPers.AddRange(new MontStrgPers { TerminId = 1, PersNr = "7", PersArt = Persart.Mitarbeiter }, new MontStrgPers { TerminId = 2, PersNr = "OTTO", PersArt = Persart.Person });
        });
        // Builds a DTO with no Beschreibung and the PersNr "7" Mitarbeiter as the only
        // participant. Betreff is later compared with the stored Kurzbezeichnung.
        DtoTermin Termin(int id, string betreff) => new()
        {
            TerminId = id, Betreff = betreff, TerminVon = DateTime.Today, TerminBis = DateTime.Today,
            MontStrgPers = [new DtoTerminTeilnehmer { PersNr = "7", PersArt = Persart.Mitarbeiter }]
        };

        // die geleerte Beschreibung wird gespeichert
        await host.RunAsync<ITerminService>("MAX", s => s.SaveTerminAsync(Termin(1, "Eigener"), true));
        // The stored "alt" becomes null, so a field missing from the DTO clears the column instead
        // of keeping the old value.
        Assert.Null(await host.QueryAsync(ctx => ctx.MontStrgTermine.Where(t => t.TerminId == 1).Select(t => t.Beschreibung).SingleAsync()));

        // einen fremden Termin, an dem er nicht teilnimmt, darf er nicht mit sich als einzigem Teilnehmer überschreiben
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => host.RunAsync<ITerminService>("MAX", s => s.SaveTerminAsync(Termin(2, "Übernommen"), true)));
        // The rejected save leaves the row untouched: Kurzbezeichnung is still "Fremder", not
        // "Übernommen".
        Assert.Equal("Fremder", await host.QueryAsync(ctx => ctx.MontStrgTermine.Where(t => t.TerminId == 2).Select(t => t.Kurzbezeichnung).SingleAsync()));
    }
}
