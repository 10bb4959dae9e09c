using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Favoriten.Contracts;
using Xunit;

namespace Alvedor.Api.Service.Mid.Tests;

/// <summary>Favoriten des Benutzers: gespeichert in seinen Grunddaten; Vorgänge, die es nicht (mehr) gibt, fallen beim Laden heraus.</summary>
public sealed class FavoritenTests
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task FavoritenWerdenGespeichertGeprueftUndEntfernt(bool wartungV2)
    {
        using var host = new MidTestHost(wartungV2);
        await host.SeedAsync(ctx => ctx.Projekt.Add(new Projekt { ProjNr = "P-1", ProjBezeichnung = "Neubau Halle" }));

        await host.RunAsync<IFavoritenService>("ADMIN", s => s.AddFavoritAsync(new DtoVorgangFavorit { Art = ErgebnisArt.Projekt, VorgangNr = "P-1" }));
        await host.RunAsync<IFavoritenService>("ADMIN", s => s.AddFavoritAsync(new DtoVorgangFavorit { Art = ErgebnisArt.Projekt, VorgangNr = "P-9" }));

        var favoriten = (await host.RunAsync<IFavoritenService, IEnumerable<DtoVorgangSucheErgebnisBase>>("ADMIN", s => s.LoadFavoritenAsync(Bezugsziel.Aktivitaet))).ToList();
        Assert.Equal([("P-1", TransferReason.Favorit)], favoriten.Select(f => (f.Bezugsnummer, f.TransferReason.GetValueOrDefault())));

        await host.RunAsync<IFavoritenService>("ADMIN", s => s.RemoveFavoritAsync(new DtoVorgangFavorit { Art = ErgebnisArt.Projekt, VorgangNr = "P-1" }));
        Assert.Empty(await host.RunAsync<IFavoritenService, IEnumerable<DtoVorgangSucheErgebnisBase>>("ADMIN", s => s.LoadFavoritenAsync(Bezugsziel.Aktivitaet)));
    }
}
