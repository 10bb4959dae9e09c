/*
 * Adds a project favorite as ADMIN, with the host built with or without its wartungV2 option, then
 * loads the favorites and checks both the result and the stored AppVFav field. The missing project
 * P-9 is stored at first, but loading drops it from the result and from the stored value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Favoriten.Contracts;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Alvedor.Api.Service.Stammdaten.Tests;

/// <summary>
/// Favoriten des Benutzers: gespeichert in seinen Grunddaten (AppVFav); beim Laden werden sie geprüft, und Vorgänge, die es nicht gibt, fallen heraus.
/// </summary>
public sealed class FavoritenTests
{
    [Theory]
    [InlineData(false, "P-1", true)]
    [InlineData(true, "P-1", true)]
    [InlineData(true, "P-9", false)]
    public async Task FavoritWirdGespeichertUndBeimLadenGeprueft(bool wartungV2, string projektNr, bool vorhanden)
    {
        using var host = new StammdatenTestHost(wartungV2);
        await host.SeedAsync(ctx => ctx.Projekt.Add(new Projekt { ProjNr = "P-1", ProjBezeichnung = "Neubau Halle" }));

        await host.RunAsync<IFavoritenService>("ADMIN", s => s.AddFavoritAsync(new DtoVorgangFavorit { Art = ErgebnisArt.Projekt, VorgangNr = projektNr }));
        var gespeichert = await host.QueryAsync(ctx => ctx.GrdFelde.Where(g => g.GrdNummer == "AppVFav" && g.Benutzer == "ADMIN").Select(g => g.GrdInhalt).SingleAsync());
        // Storing does not check the project, so P-9 is saved too.
        Assert.Contains(projektNr, gespeichert);

        var favoriten = (await host.RunAsync<IFavoritenService, IEnumerable<DtoVorgangSucheErgebnisBase>>("ADMIN", s => s.LoadFavoritenAsync(Bezugsziel.Aktivitaet))).ToList();
        // Only existing projects come back, each marked as a favorite.
        Assert.Equal(vorhanden ? [(projektNr, TransferReason.Favorit)] : [], favoriten.Select(f => (f.Bezugsnummer, f.TransferReason.GetValueOrDefault())));
        // There is no user filter here, so SingleAsync also asserts that only one favorites row
        // exists.
        gespeichert = await host.QueryAsync(ctx => ctx.GrdFelde.Where(g => g.GrdNummer == "AppVFav").Select(g => g.GrdInhalt).SingleAsync());
        Assert.Equal(vorhanden, gespeichert.Contains(projektNr));

        // ein weiterer Favorit zu schon gespeicherten: Laden (prüft und speichert) und Speichern im selben Scope
        await host.RunAsync<IFavoritenService>("ADMIN", s => s.AddFavoritAsync(new DtoVorgangFavorit { Art = ErgebnisArt.Projekt, VorgangNr = "P-1" }));
        // In the P-9 case the stored list had just lost P-9; in the other cases P-1 is added a
        // second time.
        Assert.Contains("P-1", await host.QueryAsync(ctx => ctx.GrdFelde.Where(g => g.GrdNummer == "AppVFav").Select(g => g.GrdInhalt).SingleAsync()));
    }
}
