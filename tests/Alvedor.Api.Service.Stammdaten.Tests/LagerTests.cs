/*
 * Books withdrawals from the main store onto project P-1 through the article scanner service and
 * reads back the booking-machine rows it writes. The first test checks the setup, the project
 * lookup, the one-device-per-day rule and the stored XML. The second shows that read access to the
 * scanner right is not enough to book.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Hauptlager;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Values.Buchungsautomat;
using Alvedor.Api.Service.Dto.ArtikelScanner;
using Alvedor.Api.Service.Dto.ArtikelScanner.Buchungen;
using Alvedor.Api.Service.Services.ArtikelScanner.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Alvedor.Api.Service.Stammdaten.Tests;

/// <summary>
/// Lagerbuchung mit dem Artikelscanner: die Buchung geht als XML an den Buchungsautomaten; an einem Tag bucht ein Benutzer nur mit einer Guid (einem Gerät).
/// </summary>
public sealed class LagerTests
{
    [Fact]
    public async Task EntnahmeAufVorgangWirdAlsAuftragDesBuchungsautomatenGespeichert()
    {
        using var host = new StammdatenTestHost();
        await host.SeedAsync(ctx =>
        {
            // Store 1 has owner -1 and store 2 has owner 1; only store 1 is expected in the setup.
            ctx.HptlLagerorte.AddRange(new HptlLagerorte { Id = 1, Lagername = "Hauptlager", Besitzer = -1 }, new HptlLagerorte { Id = 2, Lagername = "Regal 3", Besitzer = 1 });
            ctx.Projekt.Add(new Projekt { ProjNr = "P-1", ProjBezeichnung = "Neubau Halle", ProjAdr = "KUNDE1" });
        });

        var setup = await host.RunAsync<IArtikelScannerService, DtoArtikelScannerSetup>("ADMIN", s => s.GetSetupAsync());
        Assert.Equal([(1, "Hauptlager")], setup.Laeger.Select(l => (l.Key, l.Text)));
        var vorgang = await host.RunAsync<IArtikelScannerService, DtoArtikelScannerVorgang>("ADMIN", s => s.LoadVorgangAsync("P-1"));
        // The project's description is returned as the subject; an unknown number such as P-9 is a
        // data error.
        Assert.Equal("Neubau Halle", vorgang.Betreff);
        await Assert.ThrowsAsync<AlvedorDataException>(() => host.RunAsync<IArtikelScannerService, DtoArtikelScannerVorgang>("ADMIN", s => s.LoadVorgangAsync("P-9")));

        var geraet = Guid.NewGuid();
        // Builds a booking of 2.5 of article 4711 from store 1 onto P-1 for the given device.
        DtoLagerVorgangBuchung Buchung(Guid guid) => new() { Guid = guid, LagerId = 1, VorgangNr = "P-1", Lagerbuchungen = [new DtoLagerbuchung { LagerNr = "4711", Menge = 2.5m }] };
        await host.RunAsync<IArtikelScannerService>("ADMIN", s => s.SaveLagerVorgangBuchungAsync(Buchung(geraet)));
        // A second booking with the same device on the same day is accepted.
        await host.RunAsync<IArtikelScannerService>("ADMIN", s => s.SaveLagerVorgangBuchungAsync(Buchung(geraet)));
        // A new device for the same user on the same day is rejected.
        await Assert.ThrowsAsync<AlvedorInvalidOperationException>(() => host.RunAsync<IArtikelScannerService>("ADMIN", s => s.SaveLagerVorgangBuchungAsync(Buchung(Guid.NewGuid()))));

        var auftraege = await host.QueryAsync(ctx => ctx.BuchungsAutomatXml.ToListAsync());
        // Two accepted bookings give two rows, so the rejected one wrote nothing.
        Assert.Equal(2, auftraege.Count);
        // der Mandant kommt kleingeschrieben aus der Anfrage (?mandant=)
        Assert.All(auftraege, a => Assert.Equal((BuchungsautomatHerkunft.ArtikelScanner, "ADMIN", StammdatenTestHost.Mandant.ToLowerInvariant()), (a.Herkunft, a.ErstelltDurch, a.Mandant)));
        // The store number appears as BuchungsNr, and store id 1 is resolved to its name.
        Assert.Contains("<BuchungHauptlagerAufVorgang>", auftraege[0].Xml);
        Assert.Contains("<BuchungsNr>4711</BuchungsNr>", auftraege[0].Xml);
        Assert.Contains("<Lager>Hauptlager</Lager>", auftraege[0].Xml);
        Assert.Contains("<VorgangsNr>P-1</VorgangsNr>", auftraege[0].Xml);
    }

    [Fact]
    public async Task EntnahmeAufVorgangVerlangtDasScannerRecht()
    {
        using var host = new StammdatenTestHost();
        // MAX holds the scanner right only at the read level.
        await host.AddBenutzerAsync(7, "MAX", (Recht.HauptlagerArtikelScanner, RechtLevel.Lesen));
        await host.SeedAsync(ctx =>
        {
            ctx.HptlLagerorte.Add(new HptlLagerorte { Id = 1, Lagername = "Hauptlager", Besitzer = -1 });
            ctx.Projekt.Add(new Projekt { ProjNr = "P-1", ProjBezeichnung = "Neubau Halle" });
        });

        // wer das Scanner-Recht nur lesend hat, bucht nicht auf den Vorgang
        var buchung = new DtoLagerVorgangBuchung { Guid = Guid.NewGuid(), LagerId = 1, VorgangNr = "P-1", Lagerbuchungen = [new DtoLagerbuchung { LagerNr = "4711", Menge = 1m }] };
        await Assert.ThrowsAsync<AlvedorMissingRightsException>(() => host.RunAsync<IArtikelScannerService>("MAX", s => s.SaveLagerVorgangBuchungAsync(buchung)));
        // The refused booking leaves no booking-machine row.
        Assert.Empty(await host.QueryAsync(ctx => ctx.BuchungsAutomatXml.ToListAsync()));
    }
}
