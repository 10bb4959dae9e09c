/*
 * Tests creating a Montageauftrag from a Regie order and cancelling one. Each host's ini gets a
 * Montageauftragsjournal section that carries the NeuanlageSperre flag. Every host is seeded with
 * the number range, an open Regie order with a title and two positions, a closed Regie order
 * without positions, and one journal entry whose number ends in 0041 for the current year.
 * Services run as the given user through RunAsync, and QueryAsync reads the stored result back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Enums.Montageauftrag;
using Alvedor.Api.Service.Services.MfrConnect.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Alvedor.Api.Service.Auftrag.Tests;

/// <summary>
/// Montageauftrag anlegen: Nummer aus dem Nummernkreis (Maske mit Jahr), die Positionen des Regieauftrags werden übernommen;
/// mit der Neuanlagesperre (bnContrl.ini [Montageauftragsjournal] NeuanlageSperre=1) nicht zu einem abgeschlossenen Auftrag.
/// Storniert (MFR) wird er mit dem Status Erledigt/Storniert.
/// </summary>
public sealed class MontageauftragTests
{
    /// <summary>
    /// Two-digit current year, matching the JJ part of the number mask so the expected numbers fall
    /// in today's range.
    /// </summary>
    private static readonly string Jahr = DateTime.Today.ToString("yy");

    private static async Task<AuftragTestHost> ErstelleHostAsync(bool neuanlageSperre)
    {
        // The ini lines are separated by CRLF, and only the flag value differs between hosts.
        var host = new AuftragTestHost(iniZusatz: $"[Montageauftragsjournal]\r\nNeuanlageSperre={(neuanlageSperre ? "1" : "0")}\r\n");
        // Nummernkreis der Montageaufträge: ab Zeichen 16 die Maske "MA", zweistelliges Jahr, vierstellige laufende Nummer
        await host.AddGrunddatenAsync(("GLOBAL0002", "MA00001".PadRight(16) + "\"MA\"JJNNNN"));
        await host.SeedAsync(ctx =>
        {
            ctx.Regie.AddRange(
                new Regie { ProjNr = "R-1", ProjBezeichnung = "Heizung", AuftragStatus = RegieHauptStatus.Erhalten },
                new Regie { ProjNr = "R-2", ProjBezeichnung = "erledigt", AuftragStatus = RegieHauptStatus.Abgeschlossen });
            ctx.RegiePos.AddRange(
                new RegiePos { PosKey = "R-1|T1", PosProj = "R-1", PosSaKZ = "T", PosTitel = "01", PosText1 = "Heizraum" },
                new RegiePos { PosKey = "R-1|P1", PosProj = "R-1", PosSaKZ = "P", PosTitel = "01", PosNr = "0001", PosText1 = "Pumpe tauschen", PosMenge = 1, PosEP = 250, PosGP = 250 },
                new RegiePos { PosKey = "R-1|P2", PosProj = "R-1", PosSaKZ = "P", PosTitel = "01", PosNr = "0002", PosText1 = "Entlüften", PosMenge = 2, PosEP = 40, PosGP = 80 });
            // The existing number 0041 makes 0042 the next number for this year. This entry is
            // also the only row the cancel test works on.
            ctx.MontJourn.Add(new MontJournMobilerMonteur { Montageauftragsnummer = $"MA{Jahr}0041", Status = Status.Erledigt });
        });
        return host;
    }

    /// <summary>
    /// Order for the given Regie number with three planned hours. The status, kind and print range
    /// sent are the same for every call.
    /// </summary>
    private static DtoMontageauftrag Auftrag(string vorgang) => new()
    {
        Vorgangsart = Vorgangsart.Regie, Vorgangsnr = vorgang, Betreff = "Wartung Heizung", Status = Status.Erzeugt, Art = Auftragsart.Montageauftrag,
        Druckumfang = Druckumfang.Alle, Planstunden = 3
    };

    [Fact]
    public async Task NeuerAuftragBekommtDieNaechsteNummerUndDiePositionenDesVorgangs()
    {
        using var host = await ErstelleHostAsync(neuanlageSperre: true);
        var auftrag = Auftrag("R-1");
        // Only the title and the first position are in the print range, so the second position is
        // not copied.
        auftrag.DruckumfangPosKeys = ["R-1|T1", "R-1|P1"];

        var id = await host.RunAsync<IMontageAuftragService, int>("ADMIN", s => s.SaveMontageauftragAsync(auftrag));

        var gespeichert = await host.QueryAsync(ctx => ctx.MontJourn.Include(m => m.Positionen).SingleAsync(m => m.MontJournId == id));
        // The number follows the seeded 0041, and CreateUser is the user passed to RunAsync.
        Assert.Equal(($"MA{Jahr}0042", "R-1", Vorgangsart.Regie, "Wartung Heizung", 3m, "ADMIN"),
            (gespeichert.Montageauftragsnummer, gespeichert.VorgangsNr, gespeichert.Vorgangsart, gespeichert.Betreff, gespeichert.PlanStunden, gespeichert.CreateUser));
        // nur die Positionen des Druckumfangs, mit eigenem Schlüssel des Montageauftrags und dem Schlüssel der Herkunft
        var positionen = gespeichert.Positionen.OrderBy(p => p.PosKeyORG).ToList();
        // Ordinal order puts R-1|P1 before R-1|T1, so index 0 is the position and index 1 is the
        // title.
        Assert.Equal(["R-1|P1", "R-1|T1"], positionen.Select(p => p.PosKeyORG));
        Assert.All(positionen, p => Assert.Equal(gespeichert.Montageauftragsnummer, p.PosProj));
        Assert.Equal((1d, 250d), (positionen[0].PosMenge ?? 0, positionen[0].PosGP ?? 0));
        // The type of each copy follows PosSaKZ: P gives a position row and T gives a title row.
        Assert.IsType<MontJournPosPosition>(positionen[0]);
        Assert.IsType<MontJournPosTitel>(positionen[1]);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task NeuanlageSperreVerbietetAuftraegeZuAbgeschlossenenVorgaengen(bool neuanlageSperre)
    {
        using var host = await ErstelleHostAsync(neuanlageSperre);

        // A function, so that the call runs only inside each branch and ThrowsAsync can await it.
        var anlegen = () => host.RunAsync<IMontageAuftragService, int>("ADMIN", s => s.SaveMontageauftragAsync(Auftrag("R-2")));

        if (neuanlageSperre)
        {
            // With the lock, an order for the closed R-2 is refused and the journal still holds
            // only the seeded entry.
            await Assert.ThrowsAsync<AlvedorArgumentException>(anlegen);
            Assert.Equal(1, await host.QueryAsync(ctx => ctx.MontJourn.CountAsync()));
        }
        else
        {
            // Without the lock, the same order for R-2 is stored.
            var id = await anlegen();
            Assert.Equal("R-2", await host.QueryAsync(ctx => ctx.MontJourn.Where(m => m.MontJournId == id).Select(m => m.VorgangsNr).SingleAsync()));
        }
    }

    [Fact]
    public async Task StornierterAuftragIstErledigtStorniert()
    {
        using var host = await ErstelleHostAsync(neuanlageSperre: false);
        // Single works because the seeded entry is the only row; it starts with the status
        // Erledigt.
        var id = await host.QueryAsync(ctx => ctx.MontJourn.Select(m => m.MontJournId).SingleAsync());

        await host.RunAsync<IMfrConnectService>("ADMIN", s => s.CancelMontageauftragAsync(id));

        Assert.Equal(Status.ErledigtStorniert, await host.QueryAsync(ctx => ctx.MontJourn.Select(m => m.Status).SingleAsync()));
    }
}
