using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Values.Bestelldaten;
using Alvedor.Api.Service.Dto.LieferscheinApp;
using Alvedor.Api.Service.Enums.LieferscheinApp;
using Alvedor.Api.Service.Services.Bestellwesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Xunit;

namespace Alvedor.Api.Service.Stammdaten.Tests;

/// <summary>
/// Bestellungen der Lieferschein-App: nach Nummer oder Vorgang, nur offene, mit aufgelösten Adressen; anlegen nur mit Recht und Lieferant.
/// (Die Nummer einer neuen Bestellung vergibt der Nummernkreis über LIKE-Muster mit Zeichenklassen, wie SQL Server sie kennt.)
/// </summary>
public sealed class BestellungTests
{
    [Fact]
    public async Task BestellungenWerdenNachNummerUndVorgangGeladen()
    {
        using var host = new StammdatenTestHost();
        await host.SeedAsync(ctx =>
        {
            ctx.AdrAdressen.Add(new AdrAdressen { AdrNrGes = "LIEF1", Name = "Großhandel" });
            ctx.Projekt.AddRange(new Model.Entities.Projekt.Projekt { ProjNr = "P-1", Version = 0 }, new Model.Entities.Projekt.Projekt { ProjNr = "P-2" });
            ctx.Bestellung.AddRange(
                new BestellungProjekt { BestellNr = "B-1000", VorgangsNr = "P-1", BestellAdr = "LIEF1", BestellFortschritt = BestellFortschritt.Gedruckt, SachBearb = "ADMIN" },
                new BestellungProjekt { BestellNr = "B-1001", VorgangsNr = "P-1", BestellFortschritt = BestellFortschritt.Abgeschlossen },
                new BestellungProjekt { BestellNr = "B-1002", VorgangsNr = "P-2", BestellFortschritt = BestellFortschritt.Erfasst },
                new BestellungProjekt { BestellNr = "   B-1003" }); // die Zeile des Nummernkreises (Startnummer)
        });
        // MAX is added without any right on orders.
        await host.AddBenutzerAsync(7, "MAX");

        var zumVorgang = (await host.RunAsync<IBestellungService, IEnumerable<DtoBestellung>>("ADMIN", s => s.LoadBestellungenAsync(new DtoFilterBestellung { VorgangsNr = "P-1" }))).ToList();
        // For P-1 only B-1000 is listed, because B-1001 is Abgeschlossen and so no longer open.
        Assert.Equal(["B-1000"], zumVorgang.Select(b => b.BestellNr));
        // The supplier is resolved from BestellAdr LIEF1 to the address name.
        Assert.Equal("Großhandel", zumVorgang[0].Lieferant?.Name);
        var nachNummer = await host.RunAsync<IBestellungService, IEnumerable<DtoBestellung>>("ADMIN", s => s.LoadBestellungenAsync(new DtoFilterBestellung { BestellNr = "B-1002" }));
        Assert.Equal(["B-1002"], nachNummer.Select(b => b.BestellNr));

        // ohne Recht auf Bestellungen keine Liste und kein Anlegen; ohne Lieferant kein Anlegen
        Assert.Empty(await host.RunAsync<IBestellungService, IEnumerable<DtoBestellung>>("MAX", s => s.LoadBestellungenAsync(new DtoFilterBestellung { VorgangsNr = "P-1" })));
        var neu = new DtoBestellungAnlegen { Vorgang = new DtoVorgang { VorgangsNr = "P-1", Vorgangsart = VorgangsArt.Projekt }, Beschreibung = "Material" };
        // MAX fails for lack of the right. ADMIN fails here only because no supplier is set yet.
        await Assert.ThrowsAsync<AlvedorInvalidOperationException>(() => host.RunAsync<IBestellungService, DtoBestellung>("MAX", s => s.AddVorgangBestellung(neu)));
        await Assert.ThrowsAsync<AlvedorInvalidOperationException>(() => host.RunAsync<IBestellungService, DtoBestellung>("ADMIN", s => s.AddVorgangBestellung(neu)));
        neu.Lieferant = "LIEF1";
        // mit Lieferant legt ADMIN sie an (liest dabei die eigene Firma samt Logo, System.Drawing)
        Assert.Equal("Großhandel", (await host.RunAsync<IBestellungService, DtoBestellung>("ADMIN", s => s.AddVorgangBestellung(neu))).Lieferant?.Name);
    }
}
