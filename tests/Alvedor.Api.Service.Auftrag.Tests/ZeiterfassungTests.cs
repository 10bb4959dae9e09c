/*
 * Tests for time recording and the time account, each against its own AuftragTestHost. The first
 * theory sends a batch of bookings and expects the whole batch to be rejected when any entry
 * fails. It then expects a valid batch to be stored as Monteurstunden rows with their MontJourn,
 * loads them back, and checks the last closed day and the favourites list. Maintenance orders are
 * seeded into WartAuftraege or RegieWartung depending on the mode. The time-account tests derive
 * target hours from regular working time and holidays up to a fixed key date and weigh them
 * against bookings, leave, sick days and flexitime. A last test checks that ratings are grouped
 * per person.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Dto.Zeiterfassung.Zeitkonto;
using Alvedor.Api.Service.Enums.Zeiterfassung;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Alvedor.Api.Service.Dto.Odv;
using Alvedor.Api.Service.Services.Odv.Contracts;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Alvedor.Api.Service.Auftrag.Tests;

/// <summary>
/// Zeiterfassung: Buchungen werden geprüft (Lohnart, abgeschlossene Vorgänge; Wartungsaufträge je nach Wartungswesen aus WartAuftraege
/// oder RegieWartung) und die gültigen als Monteurstunden gespeichert. Das Zeitkonto rechnet Soll (Regelarbeitszeit ohne Feiertage)
/// gegen Ist, Urlaub, Kranktage und Gleitzeit.
/// </summary>
public sealed class ZeiterfassungTests
{
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task BuchungenWerdenGeprueftUndDieGueltigenGespeichert(bool wartungV2)
    {
        using var host = new AuftragTestHost(wartungV2);
        await host.SeedAsync(ctx =>
        {
            // Personal 11 is linked to ADMIN, the user every call runs as.
            ctx.Personal.Add(new Personal { PersonalNr = 11, Name = "Monteur", BenutzerId = "ADMIN" });
            // Only wage type 1 exists, so the booking with 99 has to fail.
            ctx.LohnArten.Add(new LohnArten { LohnArt = 1, Beschriftung = "Stunden", VerarbMerker = VerarbeitungsMerker.EingerechneteStunden });
            // P-1 is open and P-2 is closed; booking on the closed one is expected to be rejected.
            ctx.Projekt.AddRange(
                new Model.Entities.Projekt.Projekt { ProjNr = "P-1", AuftragStatus = ProjektHauptstatus.Erhalten },
                new Model.Entities.Projekt.Projekt { ProjNr = "P-2", AuftragStatus = ProjektHauptstatus.Abgeschlossen });
            if (wartungV2)
            {
                // W-2 is closed in this mode through its Abgeschlossen status.
                ctx.RegieWartung.AddRange(
                    new RegieWartung { ProjNr = "W-1", Wartung = true, Anlagennummer = "A-1", AuftragStatus = RegieHauptStatus.Erhalten },
                    new RegieWartung { ProjNr = "W-2", Wartung = true, Anlagennummer = "A-2", AuftragStatus = RegieHauptStatus.Abgeschlossen });
            }
            else
            {
                // W-2 is closed here through RechnungGedruckt, so both modes reject it.
                ctx.WartAuftraege.AddRange(
                    new WartAuftraege { AuftragsNr = "W-1", AnlagenNr = "A-1", Status = WartAuftragStatus.Angelegt },
                    new WartAuftraege { AuftragsNr = "W-2", AnlagenNr = "A-2", Status = WartAuftragStatus.RechnungGedruckt });
            }
        });
        // Builds one two-hour booking for today for personal 11. Errors and successes are reported
        // under ClientId.
        DtoZeitmeldung Meldung(int clientId, ArbeitszeitVorgangsart art, string vorgang, int lohnart = 1) => new()
        {
            ClientId = clientId, PersonalNr = 11, PersonalName = "Monteur", Lohnart = lohnart, Datum = DateTime.Today, Vorgangsart = art, Vorgangsnummer = vorgang,
            TaetigkeitSchluessel = -99, StdBzwAnzahl = 2, Start = TimeSpan.FromHours(8), Ende = TimeSpan.FromHours(10)
        };

        var ergebnis = await host.RunAsync<IZeiterfassungService, DtoZeiterfassungResults>("ADMIN", s => s.AddZeitmeldungenAsync(
        [
            Meldung(1, ArbeitszeitVorgangsart.Projekt, "P-1"),
            Meldung(2, ArbeitszeitVorgangsart.Projekt, "P-2"),
            Meldung(3, ArbeitszeitVorgangsart.Wartung, "W-1"),
            Meldung(4, ArbeitszeitVorgangsart.Wartung, "W-2"),
            Meldung(5, ArbeitszeitVorgangsart.Projekt, "P-1", lohnart: 99),
        ]));

        // mit Fehlern wird nichts gespeichert
        Assert.Equal([(2, Fehlernummer.UngueltigerVorgang), (4, Fehlernummer.UngueltigerVorgang), (5, Fehlernummer.LohnArtNichtExistent)],
            ergebnis.Error.Select(e => (e.ClientId, e.Error)).OrderBy(e => e.ClientId));
        // Three of five entries fail, and none of the batch lands in Success or in
        // MontJournMonteureStunden.
        Assert.Empty(ergebnis.Success);
        Assert.Equal(0, await host.QueryAsync(ctx => ctx.MontJournMonteureStunden.CountAsync()));

        // Resending only the valid entries now succeeds for both.
        ergebnis = await host.RunAsync<IZeiterfassungService, DtoZeiterfassungResults>("ADMIN", s => s.AddZeitmeldungenAsync(
            [Meldung(1, ArbeitszeitVorgangsart.Projekt, "P-1"), Meldung(3, ArbeitszeitVorgangsart.Wartung, "W-1")]));

        Assert.Empty(ergebnis.Error);
        Assert.Equal([1, 3], ergebnis.Success.Select(s => s.ClientId).OrderBy(c => c));
        // Include loads the journal head so its order number and anlage can be compared; ordering
        // by number puts P-1 before W-1.
        var stunden = await host.QueryAsync(ctx => ctx.MontJournMonteureStunden.Include(s => s.MontJourn).OrderBy(s => s.MontJourn.VorgangsNr).ToListAsync());
        // Only the maintenance booking carries anlage A-1, taken from its order. Empty and null
        // are treated alike for the project booking.
        Assert.Equal([("P-1", null), ("W-1", "A-1")], stunden.Select(s => (s.MontJourn.VorgangsNr, string.IsNullOrEmpty(s.MontJourn.WAnlagenNr) ? null : s.MontJourn.WAnlagenNr)));
        // Each row holds personal 11, wage type 1 and 2 hours; nulls become 0, so a missing value
        // fails the check.
        Assert.All(stunden, s => Assert.Equal((11, 1, 2d), (s.PersNr ?? 0, s.LohnartId ?? 0, s.Stunden ?? 0)));
        // geladen werden die Buchungen mit ihrer Id
        var buchungen = await host.RunAsync<IZeiterfassungService, IEnumerable<Dto.Zeiterfassung.DtoZeitbuchung>>("ADMIN", s => s.LoadZeitbuchungenAsync(DateTime.Today, DateTime.Today));
        // Each loaded booking's ServerId matches one stored MontJournMonteureStundenId, compared
        // as sorted sequences.
        Assert.Equal(stunden.Select(s => (long)s.MontJournMonteureStundenId).Order(), buchungen.Select(b => b.ServerId).Order());
        Assert.All(buchungen, b => Assert.Equal(11, b.PersonalNr));

        // eigene Buchungen schließen den Tag nicht ab: eine weitere wird angenommen, kein Tag ist abgeschlossen
        ergebnis = await host.RunAsync<IZeiterfassungService, DtoZeiterfassungResults>("ADMIN", s => s.AddZeitmeldungenAsync([Meldung(6, ArbeitszeitVorgangsart.Projekt, "P-1")]));
        // A third booking for today is still accepted, and personal 11 has no last closed day.
        Assert.Equal((6, (DateTime?)null), (Assert.Single(ergebnis.Success).ClientId, await host.RunAsync<IZeiterfassungService, DateTime?>("ADMIN", s => s.GetLetztenAbgeschlossenenTagAsync(11))));

        // Favoriten: das erhaltene Projekt und der Wartungsauftrag (ohne Termin) bleiben beim Laden erhalten
        await host.RunAsync<IZeiterfassungFavoritenService>("ADMIN", s => s.AddFavorite(new() { Vorgangsart = SearchResultVorgangsart.Projekt, Vorgangsnummer = "P-1" }));
        await host.RunAsync<IZeiterfassungFavoritenService>("ADMIN", s => s.AddFavorite(new() { Vorgangsart = SearchResultVorgangsart.Wartung, Vorgangsnummer = "W-1" }));
        // Favourites come back in the order they were added.
        Assert.Equal(["P-1", "W-1"], (await host.RunAsync<IZeiterfassungFavoritenService, IEnumerable<DtoSearchResultZeiterfassungTermin>>("ADMIN", s => s.LoadFavorites())).Select(f => f.Vorgangsnummer));
        // ein Montageauftrag als Favorit bleibt ebenso erhalten
        await host.RunAsync<IZeiterfassungFavoritenService>("ADMIN", s => s.AddFavorite(new() { Vorgangsart = SearchResultVorgangsart.Montageauftrag, Vorgangsnummer = "M-1" }));
        // M-1 is seeded nowhere, yet it is kept and listed last.
        Assert.Equal(["P-1", "W-1", "M-1"], (await host.RunAsync<IZeiterfassungFavoritenService, IEnumerable<DtoSearchResultZeiterfassungTermin>>("ADMIN", s => s.LoadFavorites())).Select(f => f.Vorgangsnummer));
    }

    [Fact]
    public async Task ZeitkontoRechnetSollGegenIstUrlaubKrankUndGleitzeit()
    {
        using var host = new AuftragTestHost();
        // Friday 10 January 2025 is the key date, so the account covers 1 to 10 January.
        var stichtag = new DateTime(2025, 1, 10);
        await host.SeedAsync(ctx =>
        {
            // Rest leave 5 plus yearly leave 30 gives the expected claim of 35. The 10 overtime
            // hours from the previous year start the flexitime balance.
            ctx.Personal.Add(new Personal { PersonalNr = 11, Name = "Monteur", BenutzerId = "ADMIN", PersRestUrlaub = 5, PersJahresUrlaub = 30, PersUeberstundenVorjahr = 10 });
            // A rating valid since 2000 points the person to regular working time 1.
            ctx.PersonalBewertung.Add(new PersonalBewertung { PersNr = 11, GueltigAb = new DateTime(2000, 1, 1), RegelAzId = 1 });
            // Montag bis Freitag je 8 Stunden
            ctx.RegelArbeitszeit.Add(new RegelArbeitszeit { Id = 1, Bezeichnung = "Vollzeit", MonArbZt = 8, DieArbZt = 8, MitArbZt = 8, DonArbZt = 8, FreArbZt = 8, SamArbZt = 0, SonArbZt = 0 });
            ctx.FeierTage.Add(new FeierTage { Bezeichnung = "Neujahr", VonUhrzeit = new DateTime(2025, 1, 1, 0, 1, 0), BisUhrzeit = new DateTime(2025, 1, 1, 23, 59, 0), Art = FeiertagArt.Allgemein });
            ctx.LohnArten.AddRange(
                new LohnArten { LohnArt = 1, Beschriftung = "Stunden", VerarbMerker = VerarbeitungsMerker.EingerechneteStunden },
                new LohnArten { LohnArt = 2, Beschriftung = "Urlaub", VerarbMerker = VerarbeitungsMerker.Urlaub },
                new LohnArten { LohnArt = 3, Beschriftung = "Krank", VerarbMerker = VerarbeitungsMerker.Krankheit },
                new LohnArten { LohnArt = 4, Beschriftung = "Gleitzeit-Korrektur", VerarbMerker = VerarbeitungsMerker.GleitzeitKorrektur });
            Arbeitszeit Buchung(int tag, int lohnart, double stunden, double tage = 0, int monat = 1, int jahr = 2025)
                => new() { PersonalNr = 11, Datum = new DateTime(jahr, monat, tag), LohnArtId = lohnart, StdBzwAnzahl = stunden, BerTage = tage, VorgangsArt = ArbeitszeitVorgangsart.Sonstiges };
            // Work hours on the 2nd, 3rd, 6th, 7th and 8th are 8+9+8+8+8 = 41. Leave on the 9th
            // and sickness on the 10th add 8 each, for 57 actual hours. The 1.5 correction counts
            // only toward flexitime.
            ctx.Arbeitszeit.AddRange(
                Buchung(2, 1, 8), Buchung(3, 1, 9), Buchung(6, 1, 8), Buchung(7, 1, 8), Buchung(8, 1, 8),
                Buchung(9, 2, 8, 1), Buchung(10, 3, 8, 1), Buchung(10, 4, 1.5),
                Buchung(3, 2, 8, 1, monat: 2),        // Urlaub nach dem Stichtag
                Buchung(5, 3, 16, 2, 11, 2024),        // Kranktage im Vorjahr
                new Arbeitszeit { PersonalNr = 12, Datum = stichtag, LohnArtId = 1, StdBzwAnzahl = 8, VorgangsArt = ArbeitszeitVorgangsart.Sonstiges });
        });

        // Soll: weekdays from 1 to 10 January are 8 days, and the holiday on the 1st leaves 7 × 8
        // = 56. The difference is Soll minus Ist, 56 − 57 = −1.
        var konto = await host.RunAsync<IZeitkontoService, DtoZeitkonto>("ADMIN", s => s.LoadZeitKontoAsync(stichtag));

        // Soll: 7 Arbeitstage (Neujahr ist Feiertag); Ist: Stunden, Urlaub und Krankheit bis zum Stichtag
        Assert.Equal((56m, 57m, -1m), (konto.SollStunden, konto.IstStunden, konto.SollIstDifferenz));
        // Claim 35; one leave day up to the key date and two up to year end, counting 3 February,
        // leave 35 − 2 = 33.
        Assert.Equal((35m, 1m, 2m, 33m), (konto.Urlaub.Jahresurlaubsanspruch, konto.Urlaub.GebuchtBisHeute, konto.Urlaub.GebuchtBisJahresende, konto.Urlaub.VerbleibenderAnspruch));
        // Two sick days in November 2024, one on 10 January; the row for personal 12 does not
        // count toward this account.
        Assert.Equal((2m, 1m), (konto.Kranktage.Vorjahr, konto.Kranktage.AktuellesJahr));
        // Gleitzeit: Übertrag 10 + 1 Stunde mehr gearbeitet + 1,5 Stunden Korrektur
        Assert.Equal(12.5m, konto.Gleitzeit.VerbleibenderAnspruch);
    }

    [Fact]
    public async Task ZeitkontoRechnetSollErstAbDerErstenRegelarbeitszeit()
    {
        using var host = new AuftragTestHost();
        await host.SeedAsync(ctx =>
        {
            // im Jahr eingestellt: Regelarbeitszeit erst ab Mittwoch, dem 8. Januar
            ctx.Personal.Add(new Personal { PersonalNr = 11, Name = "Monteur", BenutzerId = "ADMIN" });
            ctx.PersonalBewertung.Add(new PersonalBewertung { PersNr = 11, GueltigAb = new DateTime(2025, 1, 8), RegelAzId = 1 });
            ctx.RegelArbeitszeit.Add(new RegelArbeitszeit { Id = 1, Bezeichnung = "Vollzeit", MonArbZt = 8, DieArbZt = 8, MitArbZt = 8, DonArbZt = 8, FreArbZt = 8, SamArbZt = 0, SonArbZt = 0 });
        });

        // Key date Friday the 10th: the three days from the 8th give 3 × 8 = 24, with no holiday
        // in that span.
        var konto = await host.RunAsync<IZeitkontoService, DtoZeitkonto>("ADMIN", s => s.LoadZeitKontoAsync(new DateTime(2025, 1, 10)));

        // Soll: Mittwoch bis Freitag; die Tage davor ohne Regelarbeitszeit zählen nicht
        Assert.Equal(24m, konto.SollStunden);
    }

    [Fact]
    public async Task PersonalbewertungenKommenJePersonMitAllenRegelarbeitszeiten()
    {
        using var host = new AuftragTestHost();
        // Person 11 has two ratings with different regular working times, person 12 has one.
        await host.SeedAsync(ctx => ctx.PersonalBewertung.AddRange(
            new PersonalBewertung { PersNr = 11, GueltigAb = new DateTime(2000, 1, 1), RegelAzId = 1 },
            new PersonalBewertung { PersNr = 11, GueltigAb = new DateTime(2020, 1, 1), RegelAzId = 2 },
            new PersonalBewertung { PersNr = 12, GueltigAb = new DateTime(2010, 1, 1), RegelAzId = 1 }));

        // Sorted by PersNr so the person order does not depend on the service.
        var bewertungen = (await host.RunAsync<IOdvPersonalbewertungService, IEnumerable<DtoPersonalbewertung>>("ADMIN", s => s.LoadPersonalbewertungenAsync())).OrderBy(b => b.PersNr).ToList();

        Assert.Equal([11, 12], bewertungen.Select(b => b.PersNr));
        // Person 11's regular times are expected in the order 2 then 1, which puts the 2020 rating
        // ahead of the 2000 one.
        Assert.Equal([2, 1], bewertungen[0].RegelAz.Select(r => r.RegelAzId));
    }
}
