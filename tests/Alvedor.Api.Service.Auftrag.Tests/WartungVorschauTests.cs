/*
 * Checks the maintenance preview, which BuildVorschauAsync builds and LoadVorschauAsync reads, for
 * twelve months starting with the current one. The seed gives anlage A-1 a contract and a
 * six-month interval, plus one completed order with a position in V2 mode. A-2 has none of these
 * and must not appear. The test calls BuildVorschauAsync before every load. The expected value for
 * each month is computed from its month offset and compared as one sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen.Vorschau;
using Alvedor.Api.Service.Services.Wartungswesen.Vorschau.Contracts;
using Xunit;

namespace Alvedor.Api.Service.Auftrag.Tests;

/// <summary>
/// Wartungsvorschau der nächsten zwölf Monate: der Vertrag (Rechnung quartalsweise ab dem laufenden Monat, Ende im siebten Monat) bringt seinen
/// Betrag in jedem dritten Monat bis zu seinem Ende, das Intervall (alle sechs Monate ab dem laufenden) einen geplanten Termin mit Planstunden. Die Wartungsaufträge liest die
/// Vorschau aus RegieWartung: im neuen Wartungswesen (V2) zählt der erledigte Auftrag des Monats mit seinem Positionsbetrag.
/// </summary>
public sealed class WartungVorschauTests
{
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task VertragUndIntervalleErgebenDieVorschauMonate(bool wartungV2)
    {
        var heute = DateTime.Today;
        // First day of the current month; every offset below counts from it.
        var monat = new DateTime(heute.Year, heute.Month, 1);
        using var host = new AuftragTestHost(wartungV2);
        await host.SeedAsync(ctx =>
        {
            ctx.ErlGrp.Add(new ErlGrp { AbtNr = 1, Bezeichnung = "Kundendienst" });
            ctx.WartungAnlagen.AddRange(
                new WartungAnlage { AnlagenNr = "A-1", Bezeichnung = "Kessel", Abteilungsnummer = 1, Brennstoffart = "Gas", Monteur = "Meier", AdresseRechnungKuerzel = "KUNDE1", ErfasstUser = "ADMIN" },
                new WartungAnlage { AnlagenNr = "A-2", Bezeichnung = "ohne Vertrag und Intervall", Abteilungsnummer = 1, ErfasstUser = "ADMIN" });
            // The contract runs from a year back to the last day of offset 6 (month start plus
            // seven months minus one day) and bills 300 every 3 months from the current month.
            // Billing months at offsets 0, 3 and 6 fall inside the term, and offset 9 falls after
            // it.
            ctx.WartungVertraege.Add(new WartungVertraegeAnlage
            {
                VertragsNr = "V-1", AnlagenNummer = "A-1", Anlagenart = Anlagenart.Anlage, VertragZurueck = true, AbrechnungNachErbrachterLeistung = false,
                Beginn = monat.AddYears(-1), Ende = monat.AddMonths(7).AddDays(-1), Rechnungsmonat = heute.Month, Rechnungszyklus = 3, Betrag = 300m
            });
            // A six-month interval starting in the current month with 2 planned hours gives
            // planned dates at offsets 0 and 6.
            ctx.WartungIntervalle.Add(new WartungIntervalle
            {
                AnlagenNummer = "A-1", IntervallArt = IntervallArt.MonatIntervall, Interval = 6, MonatKw = heute.Month, WartungsJahr = heute.Year, Planstunden = 2m, ErfasstDatum = heute
            });
            if (wartungV2)
            {
                // V2 mode only: a completed interval order dated today, whose position total of
                // 100 adds to the current month's amount and counts as done there.
                ctx.RegieWartung.Add(new RegieWartung
                {
                    ProjNr = "W-1", Wartung = true, Anlagennummer = "A-1", Anlagenart = Anlagenart.Anlage, Herkunft = Herkunft.Intervall,
                    IntervallAusfuehrungDatum = heute, AuftragStatus = RegieHauptStatus.Abgeschlossen, PlanStunden = 5m
                });
                ctx.RegiePos.Add(new RegiePos { PosKey = "W-1|1", PosProj = "W-1", PosSaKZ = "P", PosSaSZ = "N", PosGP = 100 });
            }
        });

        // The build runs first, then the load covers today through the first day of offset 11.
        await host.RunAsync<IWartungVorschauService>("ADMIN", s => s.BuildVorschauAsync());
        var vorschau = (await host.RunAsync<IWartungVorschauService, IEnumerable<DtoWartungVorschau>>("ADMIN",
            s => s.LoadVorschauAsync(new DtoWartungVorschauSelektion { AuswertungVon = heute, AuswertungBis = monat.AddMonths(11) }))).ToList();

        // nur die Anlage mit Werten, mit ihren Stammdaten und zwölf Monaten ab dem laufenden
        var anlage = Assert.Single(vorschau);
        Assert.Equal(("A-1", "Kessel", "Gas", "Meier", "KUNDE1", 1), (anlage.AnlageNr, anlage.Bezeichnung, anlage.Brennstoffart, anlage.Monteur, anlage.AdresskuerzelRechnung, anlage.AbteilungNr));
        var monate = anlage.Monate.ToList();
        // Month and year come back in offset order 0 to 11, crossing the year boundary when
        // needed.
        Assert.Equal(Enumerable.Range(0, 12).Select(i => (monat.AddMonths(i).Month, monat.AddMonths(i).Year)), monate.Select(m => (m.Monat, m.Jahr)));

        // Worked example for offset 0 in V2: the contract's 300 plus the order's 100 gives 400,
        // with one planned date, 2 hours and one done. Offset 3 has 300 only, and offset 9 has 0
        // because the contract has ended.
        var erwartet = Enumerable.Range(0, 12).Select(i => (
            Betrag: (i % 3 == 0 && i <= 6 ? 300m : 0m) + (wartungV2 && i == 0 ? 100m : 0m),
            Geplant: i % 6 == 0 ? 1 : 0,
            Planstunden: i % 6 == 0 ? 2m : 0m,
            Erledigt: wartungV2 && i == 0 ? 1 : 0));
        Assert.Equal(erwartet, monate.Select(m => (m.Betrag, m.Geplant, m.Planstunden, m.Erledigt)));
        // No month has open orders in either mode.
        Assert.All(monate, m => Assert.Equal(0, m.Offen));

        // Selektion nach Monteur
        Assert.Empty(await host.RunAsync<IWartungVorschauService, IEnumerable<DtoWartungVorschau>>("ADMIN",
            s => s.LoadVorschauAsync(new DtoWartungVorschauSelektion { AuswertungVon = heute, AuswertungBis = monat.AddMonths(11), MonteurName = "Schulz" })));
        // The name Schulz above matches no anlage and gives nothing; Meier, A-1's monteur, returns
        // that anlage alone.
        Assert.Single(await host.RunAsync<IWartungVorschauService, IEnumerable<DtoWartungVorschau>>("ADMIN",
            s => s.LoadVorschauAsync(new DtoWartungVorschauSelektion { AuswertungVon = heute, AuswertungBis = monat.AddMonths(11), MonteurName = "Meier" })));
    }
}
