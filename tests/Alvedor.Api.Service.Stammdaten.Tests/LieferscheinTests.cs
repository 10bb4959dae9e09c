/*
 * Seeds an order with three positions, books a delivery note for two of them through
 * ILieferscheinService as ADMIN, and reads the stored receipt row and its positions back from the
 * context to check the net value, the gross value and the value of each position.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Service.Dto.LieferscheinApp;
using Alvedor.Api.Service.Services.LieferscheinApp.Contracts;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Alvedor.Api.Service.Stammdaten.Tests;

/// <summary>Lieferscheine der Lieferschein-App: ein Beleg (extRechBelegeingang) mit einer Position je gelieferter Bestellposition.</summary>
public sealed class LieferscheinTests
{
    [Fact]
    public async Task LieferscheinSummiertDenGeliefertenWert()
    {
        using var host = new StammdatenTestHost();
        await host.SeedAsync(ctx =>
        {
            ctx.Bestellung.Add(new BestellungProjekt { BestellNr = "B-1000", VorgangsNr = "P-1", BestellAdr = "LIEF1" });
            // K3 is seeded but left out of the delivery, so its 100 must not enter any total and
            // no position may be written for it.
            ctx.BestellPos.AddRange(
                new BestellPos { BestKey = "K1", BestellNr = "B-1000", ArtNr = "4711", BestMenge = 5, NettoEP = 10m },
                new BestellPos { BestKey = "K2", BestellNr = "B-1000", ArtNr = "4712", BestMenge = 10, NettoEP = 4m },
                new BestellPos { BestKey = "K3", BestellNr = "B-1000", ArtNr = "4713", BestMenge = 1, NettoEP = 100m });
        });

        // geliefert: 3 × 10 und 5 × 4, die dritte Position noch nicht
        await host.RunAsync<ILieferscheinService>("ADMIN", s => s.AddLieferscheinAsync(new DtoLieferschein
        {
            LieferscheinNummer = "LS-1", BestellNummer = "B-1000", Lieferscheindatum = DateTime.Today, LieferadresseKuerzel = "LIEF1", VorgangsNummer = "P-1",
            LieferPositionen = [new DtoLieferPosition { BestellKey = "K1", LieferMenge = 3 }, new DtoLieferPosition { BestellKey = "K2", LieferMenge = 5 }]
        }));

        // SingleAsync also fails if more or fewer than one receipt row was written.
        var beleg = await host.QueryAsync(ctx => ctx.ExtRechBelegeingang.SingleAsync());
        // 50 is 3 × 10 for K1 plus 5 × 4 for K2; the third argument compares to six decimal
        // places.
        Assert.Equal(50d, beleg.Nettobetrag!.Value, 6);
        // The expected gross of 59.5 is 1.19 times the net of 50.
        Assert.Equal(59.5d, beleg.Betrag!.Value, 6);
        var positionen = await host.QueryAsync(ctx => ctx.ExtRechBelegeingangPos.OrderBy(p => p.PosNr).ToListAsync());
        // Sorting by PosNr makes the comparison order-sensitive: 4711 with 3 × 10 = 30 must come
        // before 4712 with 5 × 4 = 20.
        Assert.Equal([("4711", 30d), ("4712", 20d)], positionen.Select(p => (p.Artikelnummer, p.Nettopositionswert!.Value)));
    }
}
