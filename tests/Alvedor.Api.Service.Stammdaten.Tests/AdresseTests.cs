/*
 * Exercises the address service and address search through a StammdatenTestHost. Each test builds
 * its own host, seeds only the rows it needs and calls the services as ADMIN or as a restricted
 * user. New addresses come from the Neu template and are read back through the details and search
 * services, or directly through QueryAsync. The tests cover how the short code and the debtor or
 * creditor number are derived, that saved bank and contact data survive, that user-field lookups
 * obey access restrictions, and which short codes are rejected.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Enums.Adressen;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Alvedor.Api.Service.Stammdaten.Tests;

public sealed class AdresseTests
{
    /// <summary>
    /// Builds a minimal new customer address; every address made from it shares the same street and
    /// place, which the place count in the first test relies on.
    /// </summary>
    private static DtoAdresseNeuanlage Neu(string alphaTeil, string name) => new()
    {
        AdressKuerzelAlphaTeil = alphaTeil,
        Adressart = Adressart.Kunde,
        Name = name,
        Strasse = "Hauptstraße 1",
        Ort = new DtoOrt { Land = "D", Plz = "12345", Ort = "Musterstadt" }
    };

    [Fact]
    public async Task NeueAdressenBekommenKuerzelDebitnummerUndOrtUndWerdenGefunden()
    {
        using var host = new StammdatenTestHost();
        // Debitnummern: 5-stellig, Vergabe an ("51")
        await host.SeedAsync(ctx => ctx.GrdFelde.Add(new GrdFelde { Id = 1, GrdNummer = "ADRESS0005", GrdInhalt = "51" }));

        // The raw alpha part has surrounding blanks, brackets, asterisks and lower case, yet the
        // expected code is MÜLLER1, so the service normalizes it before numbering; the second
        // address with the same alpha part gets the next suffix, 2.
        var k1 = await host.RunAsync<IAdresseService, string>("ADMIN", s => s.AddAdresseAsync(Neu(" [*]müller* ", "Müller Haustechnik")));
        var k2 = await host.RunAsync<IAdresseService, string>("ADMIN", s => s.AddAdresseAsync(Neu("MÜLLER", "Müller Bau")));
        Assert.Equal(("MÜLLER1", "MÜLLER2"), (k1, k2));

        var details = (await host.RunAsync<IAdresseService, System.Collections.Generic.IEnumerable<DtoAdresseDetails>>("ADMIN", s => s.LoadAdressenDetailsAsync([k1, k2]))).OrderBy(a => a.AdrNrGes).ToList();
        // M → 13, dann die laufende Nummer dreistellig
        Assert.Equal([13001L, 13002L], details.Select(a => a.DebitKreditNr!.Value));
        Assert.Equal(("Musterstadt", "12345", Adressart.Kunde), (details[0].Ort.Ort, details[0].Ort.Plz, details[0].Adressart));
        // Both addresses name 12345 Musterstadt and only one place row exists, so the place is
        // reused rather than stored twice.
        Assert.Equal(1, await host.QueryAsync(ctx => ctx.AdrOrte.CountAsync()));

        // A fragment of the name matches only the first address; with two words both addresses are
        // expected, since each has Müller in its name and Musterstadt as its place.
        var treffer = await host.RunAsync<IAdresseSuchService, DtoSearchResultAdresse>("ADMIN", s => s.SearchAsync("haustech"));
        Assert.Equal([k1], treffer.Adressen.Select(a => a.AdrNrGes));
        treffer = await host.RunAsync<IAdresseSuchService, DtoSearchResultAdresse>("ADMIN", s => s.SearchAsync("müller musterstadt"));
        Assert.Equal([k1, k2], treffer.Adressen.Select(a => a.AdrNrGes).OrderBy(k => k));

        // Eine Debitnummer gehört nur einer Adresse derselben Art
        details[1].DebitKreditNr = 13001;
        // The second address now carries the first one's number 13001, and saving it must raise a
        // conflict.
        await Assert.ThrowsAsync<AlvedorConflictException>(() => host.RunAsync<IAdresseService>("ADMIN", s => s.SaveAdresseAsync(details[1])));
    }

    [Fact]
    public async Task GespeicherteBankIdUndKontaktOhneAnsprechpartnerBleibenErhalten()
    {
        using var host = new StammdatenTestHost();
        await host.SeedAsync(ctx =>
        {
            ctx.GrdFelde.Add(new GrdFelde { Id = 1, GrdNummer = "ADRESS0005", GrdInhalt = "51" });
            ctx.AdrBanken.Add(new Alvedor.Api.Model.Entities.Adressen.AdrBanken { BankId = 7, Bank = "Sparkasse", BIC = "SPKADE" });
        });
        var kuerzel = await host.RunAsync<IAdresseService, string>("ADMIN", s => s.AddAdresseAsync(Neu("MEIER", "Meier")));

        // Eine gültige Bank-Id ohne Banknamen bleibt die Bank der Adresse
        var details = await host.RunAsync<IAdresseService, DtoAdresseDetails>("ADMIN", s => s.LoadAdressDetailsAsync(kuerzel));
        details.Bank = new DtoBank { BankId = 7 };
        await host.RunAsync<IAdresseService>("ADMIN", s => s.SaveAdresseAsync(details));
        Assert.Equal(7, await host.QueryAsync(ctx => ctx.AdrAdressen.Where(a => a.AdrNrGes == kuerzel).Select(a => a.BankId).SingleAsync()));
        // The bank count stays at one, so saving with a known id adds no new bank row.
        Assert.Equal(1, await host.QueryAsync(ctx => ctx.AdrBanken.CountAsync()));

        // JSON null für die Ansprechpartner-Id eines Kontakts wird -1
        Assert.Equal(-1L, Newtonsoft.Json.JsonConvert.DeserializeObject<DtoKontakt>("{\"AnsprechpartnerId\": null}").AnsprechpartnerId);
    }

    [Fact]
    public async Task DatevNummernWerdenAusDemErstenZeichenDesKuerzelsGebildet()
    {
        using var host = new StammdatenTestHost();
        // DATEV-Vergabe ("D1") für Debitoren und Kreditoren
        await host.SeedAsync(ctx => ctx.GrdFelde.AddRange(
            new GrdFelde { Id = 1, GrdNummer = "ADRESS0005", GrdInhalt = "D1" }, new GrdFelde { Id = 2, GrdNummer = "ADRESS0009", GrdInhalt = "D1" }));
        // Creates an address of the given kind from the alpha part and returns the number the
        // service assigned to it, read back through the details.
        async Task<long?> Nummer(string alphaTeil, Adressart art)
        {
            var neu = Neu(alphaTeil, "X");
            neu.Adressart = art;
            var kuerzel = await host.RunAsync<IAdresseService, string>("ADMIN", s => s.AddAdresseAsync(neu));
            return (await host.RunAsync<IAdresseService, DtoAdresseDetails>("ADMIN", s => s.LoadAdressDetailsAsync(kuerzel))).DebitKreditNr;
        }

        // Ziffer 3 → Debitor 3 + 10, Kreditor 3 + 70, dann die laufende Nummer dreistellig
        Assert.Equal(13001L, await Nummer("3DRUCK", Adressart.Debitor));
        // The same alpha part as a creditor also starts at 001, so debtors and creditors are
        // numbered separately.
        Assert.Equal(73001L, await Nummer("3DRUCK", Adressart.Kreditor));
        // Umlaut: Zeichencode aus zwei Bytes (Leitbyte << 8 | Folgebyte) gibt eine Nummer statt eines Überlaufs
        Assert.NotNull(await Nummer("ÖKOBAU", Adressart.Debitor));
    }

    [Fact]
    public async Task BenutzerfeldwerteKommenNurAusErlaubtenAdressen()
    {
        using var host = new StammdatenTestHost();
        // MAX gets user id 7, which the access row below refers to.
        await host.AddBenutzerAsync(7, "MAX");
        await host.SeedAsync(ctx =>
        {
            ctx.AdrSelekts.AddRange(new AdrSelekts { SelektId = 1, Selekt = "NORD" }, new AdrSelekts { SelektId = 2, Selekt = "SÜD" });
            ctx.AdrAdressen.AddRange(
                new AdrAdressen { AdrNrGes = "NORD1", Name = "Nord", Selekt1Id = 1, BenutzerFeld1 = "Wartungsvertrag Nord" },
                new AdrAdressen { AdrNrGes = "SÜD1", Name = "Süd", Selekt1Id = 2, BenutzerFeld1 = "Wartungsvertrag Süd" });
            // MAX sieht nur Adressen mit Selekt NORD
            ctx.LogZugriffe.Add(new LogZugriffe { Id = 1, BenutzerId = 7, Typ = (int)BeschraenkungsTyp.Adressnr, Zugriff = "NORD*" });
        });

        // ADMIN has no access row and gets the matching user-field values of both addresses in
        // this order; MAX, limited by the access pattern NORD*, gets only the value from NORD1.
        Assert.Equal(["Wartungsvertrag Nord", "Wartungsvertrag Süd"],
            await host.RunAsync<IAdresseSuchService, System.Collections.Generic.IEnumerable<string>>("ADMIN", s => s.SearchBenutzerfeldAsync(Benutzerfeld.Benutzerfeld1, "Wartung")));
        Assert.Equal(["Wartungsvertrag Nord"],
            await host.RunAsync<IAdresseSuchService, System.Collections.Generic.IEnumerable<string>>("MAX", s => s.SearchBenutzerfeldAsync(Benutzerfeld.Benutzerfeld1, "Wartung")));
    }

    /// <summary>
    /// An empty alpha part, one containing a digit and one containing a hyphen are each rejected as
    /// invalid data.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("ME1")]
    [InlineData("ME-ER")]
    public async Task UngueltigesAdresskuerzelWirdAbgelehnt(string alphaTeil)
    {
        using var host = new StammdatenTestHost();
        await Assert.ThrowsAsync<AlvedorDataException>(() => host.RunAsync<IAdresseService, string>("ADMIN", s => s.AddAdresseAsync(Neu(alphaTeil, "X"))));
        // The rejection happens before anything is saved, so no address row remains.
        Assert.Equal(0, await host.QueryAsync(ctx => ctx.AdrAdressen.CountAsync()));
    }
}
