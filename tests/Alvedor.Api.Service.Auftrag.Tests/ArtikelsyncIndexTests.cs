/*
 * These tests drive the article-sync index service through AuftragTestHost and check its results
 * in two separate stores: the main context holds the catalog row, the settings row and the index
 * state, while the article context holds the article records and the index itself. Each test seeds
 * both stores first, then runs the service as ADMIN, then reads the index keys in sorted order so
 * that the comparison does not depend on insertion order. The first test reuses one seeded article
 * set and only swaps the settings JSON between runs. This shows how the filters and the article
 * limit change the result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Katalogssteuerdatei;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Models.Artikel.Entities;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Alvedor.Api.Service.Auftrag.Tests;

/// <summary>
/// Artikelsync-Index des mob. Monteurs (der Job MobilerMonteurArtikelsyncIndexJob ruft RebuildIndexTablesAsync): der Index wird geleert und
/// je Katalog der Einstellungen neu gefüllt, mit den zuletzt verwendeten Artikeln; ohne Einschränkung nur, wenn der Katalog nicht mehr Artikel
/// hat als erlaubt. Der Status steht danach auf LOADED bzw. ERROR.
/// </summary>
public sealed class ArtikelsyncIndexTests
{
    [Fact]
    public async Task IndexWirdNachDenEinstellungenNeuAufgebaut()
    {
        // The host is disposed at the end of the test, which also ends its in-memory databases.
        using var host = new AuftragTestHost();
        // One catalog row names both catalogs, DATA and SANI, as KatZ1 and KatZ2; Pfad1 is the
        // connection entry for the article database.
        await host.SeedAsync(ctx => ctx.Katalog.Add(new Katalog { LNr = 1, KatZ1 = "DATA", KatZ2 = "SANI", Pfad1 = "SQL:|localhost|ALV_Artikel||u|p" }));
        using (var artikel = host.CreateArtikelDbContext())
        {
            // Worked data for the filters: DATA0001 was used 10 days ago and DATA0002 100 days
            // ago. DATA0003 has no LastUsage, and SANI0001 was used today. With a 30-day window,
            // only DATA0001 qualifies in DATA.
            artikel.ArtSatzA.AddRange(
                new ArtSatzA { Schluessel = "DATA0001", Bereich = "DATA", Artikelnummer = "0001", LastUsage = DateTime.Today.AddDays(-10) },
                new ArtSatzA { Schluessel = "DATA0002", Bereich = "DATA", Artikelnummer = "0002", LastUsage = DateTime.Today.AddDays(-100) },
                new ArtSatzA { Schluessel = "DATA0003", Bereich = "DATA", Artikelnummer = "0003" },
                new ArtSatzA { Schluessel = "SANI0001", Bereich = "SANI", Artikelnummer = "0001", LastUsage = DateTime.Today });
            // This is a stale index that none of the first settings would produce: DATA0002 is too
            // old and SANI is not listed. The first assertion can therefore only pass if the
            // rebuild clears the table first.
            artikel.ArtikelToSyncMobilerMonteur.AddRange(
                new ArtikelToSyncMobilerMonteur { Schluessel = "DATA0002", Bereich = "DATA" },
                new ArtikelToSyncMobilerMonteur { Schluessel = "SANI0001", Bereich = "SANI" });
            await artikel.SaveChangesAsync();
        }

        // RemoveRange before Add keeps exactly one settings row. SingleAsync then requires exactly
        // one state row after each rebuild.
        async Task NeuAufbauenAsync(string einstellungen, string[] erwarteterIndex, ArtikelToSyncIndexState erwarteterStatus)
        {
            await host.SeedAsync(ctx =>
            {
                ctx.GrdFelde.RemoveRange(ctx.GrdFelde.Where(g => g.GrdNummer == "MOBV2KatalogSync"));
                ctx.GrdFelde.Add(new GrdFelde { GrdNummer = "MOBV2KatalogSync", Mandant = AuftragTestHost.Mandant, Typ = GrunddatenTyp.ModulUebergreifend, GrdInhalt = einstellungen });
            });
            await host.RunAsync<IMobilerMonteurArtikelsyncIndexService>("ADMIN", s => s.RebuildIndexTablesAsync());
            using var artikel = host.CreateArtikelDbContext();
            var index = await artikel.ArtikelToSyncMobilerMonteur.Select(a => a.Schluessel).OrderBy(s => s).ToArrayAsync();
            Assert.Equal(erwarteterIndex, index);
            Assert.Equal(erwarteterStatus, await host.QueryAsync(ctx => ctx.ArtikelToSyncMobilerMonteurState.Select(s => s.IndexState).SingleAsync()));
        }

        // nur DATA, die in den letzten 30 Tagen verwendeten Artikel; der alte Index (auch SANI) ist weg
        await NeuAufbauenAsync("""{"Lager":false,"Strukturartikel":false,"VerwendeteArtikelSeitDays":30,"MaxArtikel":1000,"Kataloge":["DATA"]}""",
            ["DATA0001"], ArtikelToSyncIndexState.LOADED);
        // ohne Einschränkung alle Artikel der Kataloge, solange es nicht mehr sind als erlaubt: DATA hat 3 > 2, SANI passt
        await NeuAufbauenAsync("""{"Lager":false,"Strukturartikel":false,"VerwendeteArtikelSeitDays":0,"MaxArtikel":2,"Kataloge":[]}""",
            ["SANI0001"], ArtikelToSyncIndexState.ERROR);
        // With MaxArtikel 10, both catalogs fit (3 and 1 articles). Without the date filter,
        // DATA0003 is included even though it has no LastUsage, and the state returns to LOADED
        // after the previous ERROR.
        await NeuAufbauenAsync("""{"Lager":false,"Strukturartikel":false,"VerwendeteArtikelSeitDays":0,"MaxArtikel":10,"Kataloge":[]}""",
            ["DATA0001", "DATA0002", "DATA0003", "SANI0001"], ArtikelToSyncIndexState.LOADED);
    }

    /// <summary>
    /// The index is seeded directly, without a rebuild, so the test can check that a refused
    /// request leaves the index untouched.
    /// </summary>
    [Fact]
    public async Task NeuaufbauNurFuerKatalogeDerEinstellungen()
    {
        using var host = new AuftragTestHost();
        await host.SeedAsync(ctx =>
        {
            // The settings row lists only DATA, so a request for SANI lies outside the configured
            // catalogs.
            ctx.Katalog.Add(new Katalog { LNr = 1, KatZ1 = "DATA", KatZ2 = "SANI", Pfad1 = "SQL:|localhost|ALV_Artikel||u|p" });
            ctx.GrdFelde.Add(new GrdFelde { GrdNummer = "MOBV2KatalogSync", Mandant = AuftragTestHost.Mandant, Typ = GrunddatenTyp.ModulUebergreifend,
                GrdInhalt = """{"Lager":false,"Strukturartikel":false,"VerwendeteArtikelSeitDays":30,"MaxArtikel":1000,"Kataloge":["DATA"]}""" });
        });
        using (var artikel = host.CreateArtikelDbContext())
        {
            artikel.ArtikelToSyncMobilerMonteur.AddRange(
                new ArtikelToSyncMobilerMonteur { Schluessel = "DATA0001", Bereich = "DATA" },
                new ArtikelToSyncMobilerMonteur { Schluessel = "SANI0001", Bereich = "SANI" });
            await artikel.SaveChangesAsync();
        }

        // SANI wird nicht synchronisiert: kein Neuaufbau, der Index aller Kataloge bleibt
        await Assert.ThrowsAsync<AlvedorArgumentException>(() => host.RunAsync<IMobilerMonteurArtikelsyncIndexService>("ADMIN", s => s.FireRebuildOfIndexTablesAsync(["SANI"])));
        // Both keys are still present, so the request was refused before anything in the index was
        // deleted.
        using var nachher = host.CreateArtikelDbContext();
        Assert.Equal(["DATA0001", "SANI0001"], await nachher.ArtikelToSyncMobilerMonteur.Select(a => a.Schluessel).OrderBy(s => s).ToArrayAsync());
    }
}
