/*
 * Seeds one catalog row naming the codes DATA and SANI and writes three articles into the separate
 * article database. It then checks catalog counts, catalog filtering, text search within a catalog
 * and the articles of a range directory.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Katalogssteuerdatei;
using Alvedor.Api.Model.Values.Artikel;
using Alvedor.Api.Models.Artikel.Entities;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Xunit;

namespace Alvedor.Api.Service.Stammdaten.Tests;

/// <summary>
/// Kataloge und Artikelsuche (die Artikeldatenbank liegt im Testcontainer auf SQLite).
/// </summary>
public sealed class ArtikelTests
{
    [Fact]
    public async Task KatalogeZaehlenIhreArtikelUndDieSucheFindetSieImKatalog()
    {
        using var host = new StammdatenTestHost();
        await host.SeedAsync(ctx => ctx.Katalog.Add(new Katalog { LNr = 1, KatZ1 = "DATA", KatZ2 = "SANI", Pfad1 = "SQL:|localhost|ALV_Artikel||u|p" }));
        // The article context is a separate database; it is saved and disposed before the services
        // read from it.
        using (var artikel = host.CreateArtikelDbContext())
        {
            artikel.ArtSatzA.AddRange(
                new ArtSatzA { Schluessel = "DATA0001", Bereich = "DATA", Artikelnummer = "0001", Kurztext1 = "Kupferrohr 15 mm" },
                new ArtSatzA { Schluessel = "DATA0002", Bereich = "DATA", Artikelnummer = "0002", Kurztext1 = "Kupferrohr 18 mm" },
                new ArtSatzA { Schluessel = "SANI0001", Bereich = "SANI", Artikelnummer = "0001", Kurztext1 = "Waschtisch" });
            artikel.ArtSatzB.AddRange(new[] { "DATA0001", "DATA0002", "SANI0001" }.Select(s => new ArtSatzB { Schluessel = s, NettoPreis = 10m, Preiseinheit = 1 }));
            await artikel.SaveChangesAsync();
        }

        var kataloge = await host.RunAsync<IKatalogService, IEnumerable<DtoKatalog>>("ADMIN", s => s.LoadKatalogeAsync());
        // Counts come from the articles per area: two under DATA, one under SANI.
        Assert.Equal([("DATA", 2L), ("SANI", 1L)], kataloge.Select(k => (k.Kuerzel, k.Anzahl)));
        // The filter is given in lower case and still matches SANI.
        kataloge = await host.RunAsync<IKatalogService, IEnumerable<DtoKatalog>>("ADMIN", s => s.LoadKatalogeAsync(["sani"]));
        Assert.Equal(["SANI"], kataloge.Select(k => k.Kuerzel));

        // Both DATA articles contain Kupferrohr but only the second contains 18, so the expected
        // result requires every search word to match.
        var treffer = await host.RunAsync<IArtikelService, IEnumerable<DtoArtikel>>("ADMIN", s => s.SearchArtikelAsync("Kupferrohr 18", "DATA"));
        Assert.Equal(["DATA0002"], treffer.Select(a => a.Schluessel));
        // The SANI catalog has no pipe article, so the catalog limits the search.
        Assert.Empty(await host.RunAsync<IArtikelService, IEnumerable<DtoArtikel>>("ADMIN", s => s.SearchArtikelAsync("Kupferrohr", "SANI")));
        // ein Verzeichnis mit dem Bereich "0001" bis "0002" des Katalogs SANI
        var verzeichnis = new DtoArtikelVerzeichnis { VerzeichnisDetails = [new DtoArtikelVerzeichnisDetails { Bezugsart = Bezugart.VonBis, Bezugkatalog = "SANI", Bezugsnummer = "0001|0002" }] };
        // SANI has no article 0002, and the DATA articles with the same numbers lie outside the
        // catalog, which leaves only SANI0001.
        Assert.Equal(["SANI0001"], (await host.RunAsync<IArtikelVerzeichnisService, IEnumerable<DtoArtikel>>("ADMIN", s => s.LoadArtikelInVerzeichnisAsync(verzeichnis))).Select(a => a.Schluessel));
    }
}
