using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Xunit;

namespace Alvedor.Api.Service.Auftrag.Tests;

/// <summary>
/// Nummernkreis mit Startnummer: die nächste Nummer folgt auf die größte vorhandene, die zum Muster der Startnummer passt;
/// ist sie schon vergeben (hier an eine Wartungsrechnung), wird weitergezählt. Ohne Grunddaten gibt es keine Nummer.
/// Eine Vertragsnummer des alten Wartungswesens ist vergeben, wenn es den Vertrag in dessen Tabelle gibt.
/// </summary>
public sealed class NummernkreisTests
{
    [Fact]
    public async Task NaechsteNummerNachMusterUndKollisionen()
    {
        using var host = new AuftragTestHost();
        await host.AddGrunddatenAsync(("GLOBALWARTNR01", "1"), ("GLOBALWARTNR02", "WA0001"));
        await host.SeedAsync(ctx =>
        {
            foreach (var nummer in new[] { "WA0003", "WA0007", "WA00070", "WB0009", "WAX999" })
            {
                ctx.WartungAnlagen.Add(new WartungAnlage { AnlagenNr = nummer, ErfasstUser = "ADMIN" });
            }
        });

        Assert.Equal("WA0008", await host.RunAsync<INummernkreisService, string>("ADMIN", s => s.GetNextVorgangsNummerAsync(VorgangsArt.Wartungsanlage)));

        // WA0008 ist schon die Nummer einer Wartungsrechnung: weiter mit WA0009
        await host.SeedAsync(ctx => ctx.Rechnung.Add(new Rechnung { RechNr = "RE-1", ProjNr = "WA0008", RechArt = "W" }));
        Assert.Equal("WA0009", await host.RunAsync<INummernkreisService, string>("ADMIN", s => s.GetNextVorgangsNummerAsync(VorgangsArt.Wartungsanlage)));

        // ohne Startnummer in den Grunddaten
        await Assert.ThrowsAsync<AlvedorInvalidOperationException>(() => host.RunAsync<INummernkreisService, string>("ADMIN", s => s.GetNextVorgangsNummerAsync(VorgangsArt.Wartungsvertrag)));

        // die Nummer eines Vertrags des alten Wartungswesens ist vergeben
        await host.SeedAsync(ctx => ctx.WartVertraege.Add(new WartVertraege { AnlagenNr = "A-1", Nummer = "V0001" }));
        Assert.False(await host.RunAsync<INummernkreisValidatorService, bool>("ADMIN", s => s.ValidateVorgangsNummerAsync(VorgangsArt.Wartungsvertrag, "V0001")));
        Assert.True(await host.RunAsync<INummernkreisValidatorService, bool>("ADMIN", s => s.ValidateVorgangsNummerAsync(VorgangsArt.Wartungsvertrag, "V0002")));
    }
}
