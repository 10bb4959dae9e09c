/*
 * Tests for the maintenance master-data service and the address-assignment service, run against a
 * seeded AuftragTestHost as ADMIN. The first test takes one anlage through its whole life:
 * numbering from two Grunddaten entries, linking into a group and a frame, the structure tree,
 * search, loading, replacing special prices, and the deletion rules once a contract exists. Each
 * step works on the state the previous step left, so the calls must stay in this order. The second
 * test seeds locked records and changes the role and primary flag of address assignments, reading
 * the list back after each change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen.Struktur;
using Alvedor.Api.Service.Enums.Wartungswesen;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Xunit;

namespace Alvedor.Api.Service.Auftrag.Tests;

/// <summary>
/// Stammdaten des Wartungswesens (WartungService): neue Anlagen bekommen ihre Nummer aus dem Nummernkreis, werden zu Gruppe und Rahmen
/// zusammengefügt (Strukturverzeichnis), gesucht und geladen; Sonderpreise werden ersetzt; eine Anlage mit Vertrag wird nicht gelöscht.
/// Adresszuordnungen (WartungAdressService) wechseln Rolle und Standard, ohne verloren zu gehen oder doppelt zu bleiben.
/// </summary>
public sealed class WartungAnlagenTests
{
    [Fact]
    public async Task AnlagenWerdenAngelegtZusammengefuegtGesuchtUndGeladen()
    {
        using var host = new AuftragTestHost();
        // Two Grunddaten entries drive the numbering; with these values the first anlage is
        // expected to get WA0001, while the group and frame get G00001 and R00001.
        await host.AddGrunddatenAsync(("GLOBALWARTNR01", "1"), ("GLOBALWARTNR02", "WA0001"));
        // Department 1, which each Abteilungsnummer below refers to.
        await host.SeedAsync(ctx => ctx.ErlGrp.Add(new ErlGrp { AbtNr = 1, Bezeichnung = "Kundendienst" }));

        // Local helper that runs one IWartungService call as ADMIN and returns its result, with
        // the type inferred from the lambda.
        Task<T> Wartung<T>(System.Func<IWartungService, Task<T>> aktion) => host.RunAsync("ADMIN", aktion);
        // The anlage is saved without a number, so the service assigns one. The returned key is
        // used by every later step.
        var anlageNr = await Wartung(s => s.SaveAnlageAsync(new DtoAnlage
        {
            Bezeichnung = "Kessel Nord", Abteilungsnummer = 1, Brennstoffart = "Gas", Selekt = "A", AnlagenStrasse = "Hauptstr. 1",
            AdresseRechnung = new DtoAdresse { AdrNrGes = "KUNDE1" }
        }));
        var gruppeNr = await Wartung(s => s.SaveGruppenanlageAsync(new DtoGruppenanlage { Bezeichnung = "Heizzentrale", Abteilungsnummer = 1 }));
        var rahmenNr = await Wartung(s => s.SaveRahmenanlageAsync(new DtoRahmenanlage { Bezeichnung = "Liegenschaft", Abteilungsnummer = 1 }));
        // All three assigned keys are checked at once as a tuple.
        Assert.Equal(("WA0001", "G00001", "R00001"), (anlageNr, gruppeNr, rahmenNr));

        // The anlage goes into the group, then the group into the frame; the structure check below
        // needs both links.
        await host.RunAsync<IWartungService>("ADMIN", s => s.MergeAnlageGruppenanlageAsync(anlageNr, gruppeNr));
        await host.RunAsync<IWartungService>("ADMIN", s => s.MergeGruppeRahmenanlage(gruppeNr, rahmenNr));
        // Merging into a group number that does not exist must throw AlvedorDataException.
        await Assert.ThrowsAsync<AlvedorDataException>(() => host.RunAsync<IWartungService>("ADMIN", s => s.MergeAnlageGruppenanlageAsync(anlageNr, "G-FEHLT")));

        // die Struktur von der Anlage aus: Rahmen → Gruppe → Anlage
        var struktur = await Wartung(s => s.LoadAnlagenstrukturVerzeichnisAsync(Anlagenart.Anlage, anlageNr));
        // Asking from the anlage side still returns the tree from its frame down: one frame
        // holding one group holding this anlage.
        var rahmen = Assert.Single(struktur.Rahmenanlagen);
        var gruppe = Assert.Single(rahmen.Gruppenanlagen);
        Assert.Equal((rahmenNr, gruppeNr, anlageNr), (rahmen.AnlagenNr, gruppe.AnlagenNr, Assert.Single(gruppe.Wartungsanlagen).AnlagenNr));

        // A search on part of the description returns the anlage with its kind and its parent
        // group.
        var treffer = (await Wartung(s => s.SearchAsync("Kessel"))).ToList();
        // Art is nullable, hence the cast inside the expected tuple.
        Assert.Equal([(anlageNr, (Anlagenart?)Anlagenart.Anlage, gruppeNr)], treffer.Select(t => (t.AnlagenNr, t.Art, t.Parent)));

        var anlage = await Wartung(s => s.LoadAnlageAsync(anlageNr));
        // ErfasstUser comes from the calling user, and AktiverVertragVorhanden is false because no
        // contract exists yet.
        Assert.Equal(("Kessel Nord", gruppeNr, "Gas", "Hauptstr. 1", "ADMIN", false), (anlage.Bezeichnung, anlage.KeyGruppenanlage, anlage.Brennstoffart, anlage.AnlagenStrasse, anlage.ErfasstUser, anlage.AktiverVertragVorhanden));
        // The selekt values in use; A is the only one saved.
        Assert.Equal(["A"], await Wartung(s => s.LoadSelektsAsync()));

        // Sonderpreise: neu, dann ersetzt
        await host.RunAsync<IWartungService>("ADMIN", s => s.SaveSonderPreiseAsync(Anlagenart.Anlage, anlageNr,
            [new DtoSonderpreis { Artikelnummer = "DATA0001", Sonderpreis = 10m }, new DtoSonderpreis { Artikelnummer = "DATA0002", Sonderpreis = 20m }]));
        // Loading right after the first save provides the ids the service gave the two prices.
        var preise = (await Wartung(s => s.LoadSonderPreiseAsync([new DtoAnlageInfo { Anlagennummer = anlageNr, Anlagenart = Anlagenart.Anlage }]))).ToList();
        // The second save sends only DATA0001 with its id and a new price. The check below shows
        // the call replaces the whole set: DATA0002 is gone and DATA0001 now costs 12.
        await host.RunAsync<IWartungService>("ADMIN", s => s.SaveSonderPreiseAsync(Anlagenart.Anlage, anlageNr,
            [new DtoSonderpreis { Id = preise[0].Id, Artikelnummer = "DATA0001", Sonderpreis = 12m }]));
        preise = (await Wartung(s => s.LoadSonderPreiseAsync([new DtoAnlageInfo { Anlagennummer = anlageNr, Anlagenart = Anlagenart.Anlage }]))).ToList();
        Assert.Equal([("DATA0001", (decimal?)12m)], preise.Select(p => (p.Artikelnummer, p.Sonderpreis)));

        // mit Vertrag kein Löschen; die Gruppe lässt ihre Anlage beim Löschen ohne Gruppe zurück
        await host.SeedAsync(ctx => ctx.WartungVertraege.Add(new WartungVertraegeAnlage { VertragsNr = "V-1", AnlagenNummer = anlageNr, Anlagenart = Anlagenart.Anlage }));
        // Contract V-1 references the anlage, so deleting the anlage must throw.
        await Assert.ThrowsAsync<AlvedorDataException>(() => host.RunAsync<IWartungService>("ADMIN", s => s.DeleteAnlageAsync(anlageNr)));
        // Deleting the group still succeeds; it clears the anlage's group key and does not remove
        // the anlage.
        await host.RunAsync<IWartungService>("ADMIN", s => s.DeleteGruppenanlageAsync(gruppeNr));
        Assert.Null((await Wartung(s => s.LoadAnlageAsync(anlageNr))).KeyGruppenanlage);
    }

    [Fact]
    public async Task AdresszuordnungenWechselnRolleUndStandardOhneVerlust()
    {
        using var host = new AuftragTestHost();
        await host.SeedAsync(ctx =>
        {
            // KUNDE1 becomes the anlage's primary caretaker through the anlage field, and KUNDE2
            // becomes an extra assignment row.
            ctx.AdrAdressen.AddRange(new AdrAdressen { AdrNrGes = "KUNDE1", Name = "Kunde" }, new AdrAdressen { AdrNrGes = "KUNDE2", Name = "Nachbar" });
            // Role types: the standard caretaker role under its enum id, and a non-standard role
            // with id 100.
            ctx.WartungAdresszuordnungArten.AddRange(
                new WartungAdresszuordnungArten { Id = (int)WartungsadresseStandardrollen.Hausmeister, Rolle = "Hausmeister", StandardRolle = true },
                new WartungAdresszuordnungArten { Id = 100, Rolle = "Schornsteinfeger", StandardRolle = false });
            // gesperrt durch den Bearbeiter: Hausmeister KUNDE1 als Standard, KUNDE2 als weiterer Hausmeister
            ctx.WartungAnlagen.Add(new WartungAnlage { AnlagenNr = "A-1", Bezeichnung = "Kessel", ErfasstUser = "ADMIN", LockUser = "ADMIN", AdresseHausmeisterKuerzel = "KUNDE1" });
            // Assignment id 1 links KUNDE2 as a further Hausmeister and is the first entry changed
            // below.
            ctx.WartungAdresszuordnungen.Add(new WartungAdresszuordnungenWartungAnlage { Id = 1, AnlagenNr = "A-1", AdrNrGes = "KUNDE2", RolleId = (int)WartungsadresseStandardrollen.Hausmeister });
            // Frame R-1 holds KUNDE1 as owner only through its kuerzel field, not as a row in
            // WartungAdresszuordnungen.
            ctx.WartungRahmenanlagen.Add(new WartungRahmenanlage { AnlagenNr = "R-1", Bezeichnung = "Liegenschaft", ErfasstUser = "ADMIN", LockUser = "ADMIN", AdresseEigentuemerKuerzel = "KUNDE1" });
        });
        // These DTOs mirror the seeded role rows; Mieter is a standard role without a seeded row.
        var hausmeister = new DtoAdresszuordnungArt { Id = (int)WartungsadresseStandardrollen.Hausmeister, Rolle = "Hausmeister", StandardRolle = true };
        var mieter = new DtoAdresszuordnungArt { Id = (int)WartungsadresseStandardrollen.Mieter, Rolle = "Mieter", StandardRolle = true };
        var schornsteinfeger = new DtoAdresszuordnungArt { Id = 100, Rolle = "Schornsteinfeger", StandardRolle = false };
        // Helper that sends one change action for the given assignment id on anlage A-1.
        Task Aendern(int id, AdresszuordnungChangeTyp typ, DtoAdresszuordnungChangeParameter parameter) => host.RunAsync<IWartungAdressService>("ADMIN",
            s => s.ChangeAdresszuordnungAsync(Anlagenart.Anlage, "A-1", id, [new DtoAdresszuordnungChangeAction { Typ = typ, Parameter = parameter }]));
        // Helper that reduces the loaded assignments to address, role name and primary flag, in
        // the order the service returns them.
        Task<List<(string, string, bool)>> Zuordnungen(Anlagenart art, string anlagenNr) => host.RunAsync<IWartungAdressService, List<(string, string, bool)>>("ADMIN",
            async s => (await s.LoadAdresszuordnungAsync(art, anlagenNr)).Select(z => (z.Adresse.AdrNrGes, z.Rolle.Rolle, z.Primaer)).ToList());

        // die Benutzerzuordnung bekommt eine eigene Rolle und bleibt als solche erhalten, auch als Standard markiert
        await Aendern(1, AdresszuordnungChangeTyp.Rolle, new DtoAdresszuordnungChangeParameter { Rolle = schornsteinfeger, RollePrevious = hausmeister });
        // KUNDE1 stays primary caretaker from the anlage field; KUNDE2 now holds the non-standard
        // role and is not primary.
        Assert.Equal([("KUNDE1", "Hausmeister", true), ("KUNDE2", "Schornsteinfeger", false)], await Zuordnungen(Anlagenart.Anlage, "A-1"));
        // The identical check after this call shows that asking for primary on the non-standard
        // assignment leaves both entries as they were.
        await Aendern(1, AdresszuordnungChangeTyp.Primaer, new DtoAdresszuordnungChangeParameter());
        Assert.Equal([("KUNDE1", "Hausmeister", true), ("KUNDE2", "Schornsteinfeger", false)], await Zuordnungen(Anlagenart.Anlage, "A-1"));

        // der Standard-Hausmeister wird Mieter; ohne weiteren Hausmeister bleibt die Rolle leer
        await Aendern(0, AdresszuordnungChangeTyp.Rolle, new DtoAdresszuordnungChangeParameter { Rolle = mieter, RollePrevious = hausmeister });
        // Id 0 addresses the primary entry. Moving it to Mieter keeps KUNDE1 primary under the new
        // role, and no Hausmeister is left because KUNDE2 no longer holds that role.
        Assert.Equal([("KUNDE1", "Mieter", true), ("KUNDE2", "Schornsteinfeger", false)], await Zuordnungen(Anlagenart.Anlage, "A-1"));

        // der Eigentümer einer Rahmenanlage wird gelöscht
        await host.RunAsync<IWartungAdressService>("ADMIN", s => s.DeleteAdressPrimaerZuordnungAsync(Anlagenart.Rahmenanlage, "R-1", WartungsadresseStandardrollen.Eigentuemer));
        Assert.Empty(await Zuordnungen(Anlagenart.Rahmenanlage, "R-1"));
    }
}
