using System.Collections.Generic;
using System.Threading.Tasks;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Xunit;

namespace Alvedor.Api.Service.Mid.Tests;

/// <summary>Terminrechte: Lesen/Schreiben/Löschen verlangen beide Terminkalender-Rechte; ändern darf man eigene Termine, fremde nur mit eigenem Recht.</summary>
public sealed class TerminRechtTests
{
    [Theory]
    [InlineData(RechtLevel.Schreiben, RechtLevel.Schreiben, true, true, false)]
    [InlineData(RechtLevel.Loeschen, RechtLevel.Lesen, true, false, false)]
    [InlineData(RechtLevel.Kein, RechtLevel.Loeschen, false, false, false)]
    public async Task TerminkalenderRechteGeltenNurGemeinsam(RechtLevel personal, RechtLevel benutzer, bool lesen, bool schreiben, bool loeschen)
    {
        using var host = new MidTestHost();
        await host.AddBenutzerAsync(7, "MAX", (Recht.AufrufPersonalterminkalenderHauptmenue, personal), (Recht.AufrufBenutzerterminkalenderHauptmenue, benutzer));

        var ergebnis = await host.RunAsync<ITerminRechtService, (bool, bool, bool)>("MAX", async s =>
            (await s.AllowTerminLesenPersonalBenutzerAsync(), await s.AllowTerminSchreibenPersonalBenutzerAsync(), await s.AllowTerminLoeschenPersonalBenutzerAsync()));

        Assert.Equal((lesen, schreiben, loeschen), ergebnis);
    }

    [Fact]
    public async Task FremdeTermineAendertNurWerDasRechtHat()
    {
        using var host = new MidTestHost();
        await host.AddBenutzerAsync(7, "MAX");
        await host.AddBenutzerAsync(8, "OTTO", (Recht.TerminenTerminAendernAllerNutzer, RechtLevel.Schreiben));

        Assert.True(await host.RunAsync<ITerminRechtService, bool>("MAX", s => s.IsTerminAendernAllowedAsync("MAX")));
        Assert.False(await host.RunAsync<ITerminRechtService, bool>("MAX", s => s.IsTerminAendernAllowedAsync("OTTO")));
        Assert.True(await host.RunAsync<ITerminRechtService, bool>("OTTO", s => s.IsTerminAendernAllowedAsync("MAX")));
        Assert.True(await host.RunAsync<ITerminRechtService, bool>("ADMIN", s => s.IsTerminAendernAllowedAsync("MAX")));
        // die Stufen der erfragten Rechte nach ihrer Id
        Assert.Equal(new Dictionary<int, int> { [310] = 0, [483] = 20 }, await host.RunAsync<IRechtService, IDictionary<int, int>>("OTTO", s => s.LoadRechteAsync([Recht.Wartung_Allgemein, Recht.TerminenTerminAendernAllerNutzer])));
    }
}
