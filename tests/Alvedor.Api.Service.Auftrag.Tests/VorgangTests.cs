/*
 * Integration tests that seed an AuftragTestHost database and then call the search locator and the
 * display service as ADMIN or MAX, checking what comes back. Each test builds its own host and
 * seeds entities through SeedAsync. It then calls each service through RunAsync with a user name,
 * so seeding comes before every service call. The two theories run once with the V2 maintenance
 * tables and once with the older ones, and each run seeds only the table set for its mode. The
 * checks cover search hits, Regie details and positions, invoices limited by address restriction,
 * and active contracts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Xunit;

namespace Alvedor.Api.Service.Auftrag.Tests;

/// <summary>
/// Vorgangssuche und Vorgangsanzeige finden einen gespeicherten Regieauftrag (Suchbegriff, Details, Positionen mit ihrem Kennzeichen);
/// die Suche nach Wartungsanlagen liest je nach Wartungswesen WartAnlagen (V1) oder WartungAnlagen (V2).
/// </summary>
public sealed class VorgangTests
{
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task SucheUndAnzeigeFindenDenGespeichertenVorgang(bool wartungV2)
    {
        // The flag selects the maintenance mode; the seed below fills only the matching anlage
        // table, so each run exercises exactly one source.
        using var host = new AuftragTestHost(wartungV2);
        await host.SeedAsync(ctx =>
        {
            // R-7 matches both the text search and the number prefix, while R-8 matches only the
            // prefix, which is what the three Regie searches below rely on.
            ctx.Regie.AddRange(
                new Regie { ProjNr = "R-7", ProjBezeichnung = "Heizungstausch Müller", AuftragStatus = RegieHauptStatus.Erhalten, SachBearb = "ADMIN" },
                new Regie { ProjNr = "R-8", ProjBezeichnung = "Dachrinne", AuftragStatus = RegieHauptStatus.Erhalten });
            // Four positions of R-7: a title row (PosSaKZ T), material (PosSaSZ N), labour (A with
            // PosZsKZ G), and one marked deleted (D). The display expectations below map these in
            // seeded order.
            ctx.RegiePos.AddRange(
                new RegiePos { PosKey = "R-7|1", PosProj = "R-7", PosSaKZ = "T", PosTitel = "01", PosText1 = "Heizraum" },
                new RegiePos { PosKey = "R-7|2", PosProj = "R-7", PosSaKZ = "P", PosTitel = "01", PosNr = "0001", PosText1 = "Kessel", PosSaSZ = "N", PosMenge = 1, PosEinh = "St", PosEP = 4000, PosGP = 4000 },
                new RegiePos { PosKey = "R-7|3", PosProj = "R-7", PosSaKZ = "P", PosTitel = "01", PosNr = "0002", PosText1 = "Montage", PosSaSZ = "A", PosZsKZ = "G", PosMenge = 8, PosEinh = "h" },
                new RegiePos { PosKey = "R-7|4", PosProj = "R-7", PosSaKZ = "P", PosTitel = "01", PosNr = "0003", PosText1 = "gelöscht", PosSaSZ = "D" });
            ctx.ErlGrp.Add(new Model.Entities.Journal.ErlGrp { AbtNr = 1, Bezeichnung = "Kundendienst" });
            // eine Bestellung und die Zeile des Nummernkreises (Startnummer hinter drei Leerzeichen)
            ctx.Bestellung.AddRange(new Model.Entities.Bestelldaten.Bestellung { BestellNr = "B-1000" }, new Model.Entities.Bestelldaten.Bestellung { BestellNr = "   B-1001" });
            // Only one of the two anlage tables is filled per run, with the same number and name,
            // so the Wartungsanlage search below expects A-100 in both modes.
            if (wartungV2) ctx.WartungAnlagen.Add(new WartungAnlage { AnlagenNr = "A-100", Bezeichnung = "Kesselanlage Nord", Abteilungsnummer = 1, ErfasstUser = "ADMIN" });
            else ctx.WartAnlagen.Add(new WartAnlagen { AnlagenNr = "A-100", Bezeichnung = "Kesselanlage Nord" });
        });

        // Local helper that runs the locator as ADMIN and asks for at most ten hits of the given
        // lookup type and term.
        Task<IEnumerable<DtoVorgangSucheErgebnisBase>> Suche(LookupType art, string begriff)
            => host.RunAsync<IVorgangSucheLocatorService, IEnumerable<DtoVorgangSucheErgebnisBase>>("ADMIN",
                s => s.SearchAsync(new DtoVorgangSuche { LookupType = art, Suchbegriff = begriff, Count = 10 }));

        // Heizungstausch appears only in R-7's description, so exactly one hit is expected; its
        // number and description are compared as a tuple.
        var regie = Assert.Single(await Suche(LookupType.Regie, "Heizungstausch"));
        Assert.Equal(("R-7", "Heizungstausch Müller"), (regie.Vorgangsnummer, regie.Vorgangsbezeichnung));
        // The prefix R- matches both numbers, and sorting makes the check independent of the order
        // the service returns them in.
        Assert.Equal(["R-7", "R-8"], (await Suche(LookupType.Regie, "R-")).Select(r => r.Vorgangsnummer).OrderBy(n => n));
        // A term found in no order gives an empty result rather than an error.
        Assert.Empty(await Suche(LookupType.Regie, "Schwimmbad"));
        Assert.Equal("A-100", Assert.Single(await Suche(LookupType.Wartungsanlage, "Kesselanlage")).Vorgangsnummer);
        // Only B-1000 is expected. The number-range row starts with three blanks and contains
        // B-10, but it must not come back as a hit.
        Assert.Equal("B-1000", Assert.Single(await Suche(LookupType.Bestellung, "B-10")).Vorgangsnummer);
        // die Einrichtung nennt die Filter je Such-Bereich (alle Suchdienste, auch die Mahnungen, nennen ihre Bereiche)
        Assert.Contains(FilterType.Bestellnummer, (await host.RunAsync<IVorgangSucheLocatorService, DtoVorgangSucheSetup>("ADMIN", s => Task.FromResult(s.GetSetup()))).FilterTypes[(int)LookupType.Bestellung]);

        // LoadDetailsAsync is typed to the base DTO; IsType fails unless Regie yields
        // DtoDetailsRegie, and it casts the result so Status can be read.
        var details = Assert.IsType<DtoDetailsRegie>(await host.RunAsync<IVorgangAnzeigeService, DtoDetailsBase>("ADMIN", s => s.LoadDetailsAsync(ErgebnisArt.Regie, "R-7")));
        Assert.Equal(("R-7", "Heizungstausch Müller", RegieHauptStatus.Erhalten), (details.Nummer, details.Betreff, details.Status));

        // Positionen ohne die gelöschten (PosSaSZ D), mit dem Kennzeichen der Regieposition
        var positionen = (await host.RunAsync<IVorgangAnzeigeService, IEnumerable<DtoVorgangPosition>>("ADMIN",
            s => s.LoadPositionenAsync(new DtoVorgangFilter { Art = ErgebnisArt.Regie, VorgangNr = "R-7", Count = 50 }))).ToList();
        // Three texts in seeded order: the deleted row is dropped and the title row is kept. Trim
        // allows for padded text.
        Assert.Equal(["Heizraum", "Kessel", "Montage"], positionen.Select(p => p.Text?.Trim()));
        // The title row has no kennzeichen. N maps to Material, and A with PosZsKZ G maps to
        // Ganztag.
        Assert.Equal([null, PosPositionKennzeichen.Material, PosPositionKennzeichen.Ganztag], positionen.Select(p => p.PositionKennzeichen));
        // Index 1 is the Kessel row, and its PosGP of 4000 comes back as a double Gesamtpreis.
        Assert.Equal(4000d, positionen[1].Gesamtpreis);
    }

    [Fact]
    public async Task RechnungenZumVorgangNurInDerAdressbeschraenkung()
    {
        using var host = new AuftragTestHost();
        // MAX (id 7) gets read access to invoice queries; the LogZugriffe row below ties the same
        // id to an address restriction.
        await host.AddBenutzerAsync(7, "MAX", (Recht.Rechnung_Abfragen, RechtLevel.Lesen));
        await host.SeedAsync(ctx =>
        {
            // MAX sieht nur Adressen mit dem Selekt NORD...
            ctx.LogZugriffe.Add(new LogZugriffe { Id = 1, BenutzerId = 7, Typ = (int)BeschraenkungsTyp.Adressnr, Gruppenzugang = false, Zugriff = "NORD*" });
            // Selekt ids 1 and 2 carry NORD and SUED; the restriction pattern NORD* matches only
            // the first.
            ctx.AdrSelekts.AddRange(new AdrSelekts { SelektId = 1, Selekt = "NORD" }, new AdrSelekts { SelektId = 2, Selekt = "SUED" });
            // KUNDE1 is in selekt NORD and KUNDE2 in SUED, so only KUNDE1's invoices fall inside
            // MAX's restriction.
            ctx.AdrAdressen.AddRange(new AdrAdressen { AdrNrGes = "KUNDE1", Name = "Nord", Selekt1Id = 1 }, new AdrAdressen { AdrNrGes = "KUNDE2", Name = "Süd", Selekt1Id = 2 });
            ctx.Regie.Add(new Regie { ProjNr = "R-7", ProjBezeichnung = "Heizungstausch Müller", AuftragStatus = RegieHauptStatus.Erhalten });
            // Both invoices belong to R-7 and differ only in address and amount, so the
            // restriction alone decides which one MAX sees.
            ctx.Rechnung.AddRange(
                new Rechnung { RechNr = "RE-1", ProjNr = "R-7", RechArt = "K", AdrKuerz = "KUNDE1", ErstDat = System.DateTime.Today, Bruttowert = 119 },
                new Rechnung { RechNr = "RE-2", ProjNr = "R-7", RechArt = "K", AdrKuerz = "KUNDE2", ErstDat = System.DateTime.Today, Bruttowert = 238 });
        });

        // ...die Anzahl der Rechnungen passt zur Liste
        var rechnungen = await host.RunAsync<IVorgangAnzeigeService, IEnumerable<DtoRechnung>>("MAX", s => s.LoadRechnungenAsync(new DtoVorgangFilterRechnung { Art = ErgebnisArt.Regie, VorgangNr = "R-7", Count = 10 }));
        // RE-2 for KUNDE2 is left out of MAX's list.
        Assert.Equal(["RE-1"], rechnungen.Select(r => r.RechnungNr));
        // The count for the same order must also be 1, not 2, matching the restricted list rather
        // than every invoice of R-7.
        Assert.Equal(1, (await host.RunAsync<IVorgangAnzeigeService, DtoVorgangAnzahlen>("MAX", s => s.LoadAnzahlenAsync(ErgebnisArt.Regie, "R-7"))).Rechnungen);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task AktiveWartungsvertraegeSindDieNichtAbgelaufenen(bool wartungV2)
    {
        using var host = new AuftragTestHost(wartungV2);
        await host.SeedAsync(ctx =>
        {
            // abgelaufen, laufend, ohne Ende
            foreach ((string nummer, System.DateTime? ende) in new (string, System.DateTime?)[] { ("V-1", System.DateTime.Today.AddYears(-1)), ("V-2", System.DateTime.Today.AddYears(1)), ("V-3", null) })
            {
                // V2 stores each contract in WartungVertraege against anlage A-100. V1 stores
                // WartVertraege, each added together with its own anlage named A plus the contract
                // number. All three contracts began two years ago.
                if (wartungV2) ctx.WartungVertraege.Add(new WartungVertraegeAnlage { VertragsNr = nummer, AnlagenNummer = "A-100", Anlagenart = Model.Values.Wartungswesen.Anlagenart.Anlage, Beginn = System.DateTime.Today.AddYears(-2), Ende = ende });
                else ctx.WartVertraege.Add(new WartVertraege { Nummer = nummer, AnlagenNr = "A" + nummer, Beginn = System.DateTime.Today.AddYears(-2), Ende = ende, WartAnlage = new WartAnlagen { AnlagenNr = "A" + nummer, Bezeichnung = "Kessel" } });
            }
        });

        // SucheType.Aktive with the prefix V- is expected to keep contracts whose end is missing
        // or not yet past.
        var aktive = await host.RunAsync<IVorgangSucheLocatorService, IEnumerable<DtoVorgangSucheErgebnisBase>>("ADMIN",
            s => s.SearchAsync(new DtoVorgangSuche { LookupType = LookupType.Wartungsvertrag, Suchbegriff = "V-", SucheType = SucheType.Aktive, Count = 10 }));
        // V-1 ended a year ago and drops out; sorting removes any dependence on result order.
        Assert.Equal(["V-2", "V-3"], aktive.Select(v => v.Vorgangsnummer).OrderBy(n => n));
    }
}
