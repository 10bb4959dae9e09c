using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Models.Artikel.Entities;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Aktivitaeten;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Xunit;
using DtoArtikel = Alvedor.Api.Service.Dto.Artikel.DtoArtikel;
using EsArtikel = Alvedor.ElasticSearch.Library.Model.Dto.Documents.DtoArtikel;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.Api.Service.ElasticSearch.Tests;

/// <summary>
/// Indexieren und Suchen über 004's ElasticSearchServiceFactory, wie das Programm sie registriert, gegen den Elasticsearch-Ersatz:
/// je Suchart ein Dokument finden per Wort und per Filterfeld, ein nicht passendes nicht finden; der Schalter aus → Datenbanksuche.
/// </summary>
public sealed class ElasticSearchSucheTests
{
    /// <summary>
    /// Names of the searches a host can switch on. In the last test, passing Artikel switches on
    /// only the article search.
    /// </summary>
    private const string Adressverwaltung = "Adressverwaltung", Aktivitaeten = "Aktivitätenmanagement", Archiv = "Archiv", Artikel = "Artikelauswahl";

    /// <summary>
    /// Address search by term through the process locator, reduced to sorted Vorgangsnummer values.
    /// </summary>
    private static async Task<string[]> AdressenAsync(EsTestHost host, string suchbegriff) =>
        (await host.RunAsync<IVorgangSucheLocatorService, IEnumerable<DtoVorgangSucheErgebnisBase>>(s =>
            s.SearchAsync(new DtoVorgangSuche { Suchbegriff = suchbegriff, LookupType = LookupType.Adresse })))
        .Select(a => a.Vorgangsnummer).Order().ToArray();

    /// <summary>
    /// With katalog null the search covers all Bereich values; "DATA" or "SANI" narrows it to that
    /// one.
    /// </summary>
    private static async Task<string[]> ArtikelAsync(EsTestHost host, string suchbegriff, string katalog = null) =>
        (await host.RunAsync<IArtikelService, IEnumerable<DtoArtikel>>(s => s.SearchArtikelAsync(suchbegriff, katalog)))
        .Select(a => a.Schluessel).Order().ToArray();

    /// <summary>
    /// Null filters leave that criterion open, while dokumentTyp, bezugsart, anlagenart and
    /// bezugsnummer narrow the hits. The result is header ids.
    /// </summary>
    private static async Task<int[]> ArchivAsync(EsTestHost host, string suchbegriff, string dokumentTyp = null, Bezugsart? bezugsart = null,
        Anlagenart? anlagenart = null, string bezugsnummer = null) =>
        (await host.RunAsync<IArchivService, IEnumerable<DtoArchivEintrag>>(s =>
            s.LoadDateienByVerzeichnisIdAsync(bezugsart, anlagenart, bezugsnummer, dokumentTyp, 0, 0, 10, suchbegriff)))
        .Select(e => e.HeaderId).Order().ToArray();

    /// <summary>
    /// The default Alle returns open and done activities alike.
    /// </summary>
    private static async Task<int[]> AktivitaetenAsync(EsTestHost host, string suchbegriff,
        AktivitaetenverwaltungSucheStatusFiltertyp filtertyp = AktivitaetenverwaltungSucheStatusFiltertyp.Alle) =>
        (await host.RunAsync<IAktivitaetenverwaltungSucheService, IEnumerable<DtoAktivitaetSearchResult>>(s =>
            s.SearchAsync(new DtoAktivitaetenverwaltungSuche { Suchbegriff = suchbegriff, Filtertyp = filtertyp })))
        .Select(a => a.AktivitaetenId).Order().ToArray();

    /// <summary>
    /// Both addresses share the street, so "hauptstraße" hits both, while only MUELLER's name
    /// contains "Haustechnik".
    /// </summary>
    private static AdrAdressen Adresse(string adrNrGes) =>
        new() { AdrNrGes = adrNrGes, Name = adrNrGes == "MUELLER" ? "Müller Haustechnik" : "Schmidt Bau", Strasse = "Hauptstraße 1" };

    /// <summary>
    /// Pushes a newly built address, so the indexed fields are exactly those set in Adresse.
    /// </summary>
    private static Task PushAdresseAsync(EsTestHost host, string adrNrGes) =>
        host.RunAsync<IElasticSearchPushService>(push => push.TryPushAdresseToElasticsearch(Adresse(adrNrGes)));

    // Artikel und Archiveinträge schiebt 004 nicht selbst in den Index: sie gehen über den IndexService, den die Fabrik des Programms baut.
    private static Task IndexDocumentAsync<T>(EsTestHost host, T dokument, string id) where T : DtoDocument =>
        host.RunAsync<IElasticSearchServiceFactory>(async factory =>
            await (await factory.CreateIndexServiceAsync()).IndexDocumentAsync(dokument, id, DateTime.Now, "SQL:|localhost|ALV_Daten||u|p"));

    /// <summary>
    /// ArtId 1 refers to the type seeded by SeedAdressenAsync, so that seed must come first. The
    /// call returns the new activity's id.
    /// </summary>
    private static Task<int> AddAktivitaetAsync(EsTestHost host, string betreff, string adrNrGes, AktivitaetStatus status) =>
        host.RunAsync<IAktivitaetenService, int>(s => s.AddAktivitaetAsync(new DtoAktivitaetBase
        {
            Vorgang = AktivitaetVorgangsart.Adresse, VorgangsNr = adrNrGes, AdrNrGes = adrNrGes, ArtId = 1, Betreff = betreff, EigentuemerId = "ADMIN", Status = status
        }));

    private static Task SeedAdressenAsync(EsTestHost host) => host.SeedAsync(ctx =>
    {
        ctx.WflowArten.Add(new WflowArten { ArtId = 1, Art = "Rückruf", TerminAktivitaet = ArtTerminAktivitaet.Keine });
        ctx.AdrAdressen.AddRange(Adresse("MUELLER"), Adresse("SCHMIDT"));
    });

    private static async Task SeedArtikelAsync(EsTestHost host)
    {
        // Articles live in a separate context from the host's main one, so they are saved here
        // instead of through SeedAsync.
        await using var artikel = host.CreateArtikelDbContext();
        artikel.ArtSatzA.AddRange(
            new ArtSatzA { Schluessel = "DATA0001", Bereich = "DATA", Artikelnummer = "0001", Kurztext1 = "Kupferrohr 15 mm" },
            new ArtSatzA { Schluessel = "DATA0002", Bereich = "DATA", Artikelnummer = "0002", Kurztext1 = "Stahlrohr 15 mm" },
            new ArtSatzA { Schluessel = "SANI0001", Bereich = "SANI", Artikelnummer = "0001", Kurztext1 = "Kupferrohr 22 mm" });
        // Each article gets a price row under the same key as its ArtSatzA row.
        artikel.ArtSatzB.AddRange(new[] { "DATA0001", "DATA0002", "SANI0001" }.Select(s => new ArtSatzB { Schluessel = s, NettoPreis = 10m, Preiseinheit = 1 }));
        await artikel.SaveChangesAsync();
    }

    private static Task SeedArchivAsync(EsTestHost host) => host.SeedAsync(ctx =>
    {
        // Die Verzeichnisrechte gelten je aktivem Benutzer (ohne Gruppenrechte: alle Ordner für jeden).
        ctx.LogBenutzer.Add(new LogBenutzer { Id = 1, Anmeldekuerzel = "ADMIN", Aktiv = true });
        ctx.Archive.Add(new Archive { Id = 1, Name = "Archiv", Pfad = "SQL:|localhost|ALV_Archiv||u|p", Attribut = 0 });
        ctx.ArchivVerzeichnis.AddRange(new ArchivVerzeichnis { Id = 5, ParentId = 0, Bezeichnung = "Wartung" }, new ArchivVerzeichnis { Id = 6, ParentId = 0, Bezeichnung = "Rechnungen" });
        // Header 10 is a pdf in folder 5 for Wartungsanlage A-7 of kind Anlage. Header 11 is a
        // docx in folder 6 for Projekt P-1.
        ctx.ArchivHeader.AddRange(
            Header(10, 5, "Wartungsprotokoll Heizung", "pdf", Bezugsart.Wartungsanlage, "A-7", Anlagenart.Anlage),
            Header(11, 6, "Rechnung Heizung", "docx", Bezugsart.Projekt, "P-1", Anlagenart.Keine));
    });

    /// <summary>
    /// File and revision ids follow from the header id: header 10 gets file 20 and revision 30, and
    /// header 11 gets file 21 and revision 31. The indexed DtoArchiv documents below use those file
    /// ids.
    /// </summary>
    private static ArchivHeader Header(int id, int ordnerId, string betreff, string dokumentTyp, Bezugsart art, string nummer, Anlagenart anlagenart) => new()
    {
        Id = id, Betreff = betreff, DokumentTyp = dokumentTyp, OrdnerId = ordnerId, StrukturFix = 0, ErstelltAm = DateTime.Today, ErstelltVon = "ADMIN",
        HVorgangsArt = art, HVorgangsNr = nummer, HVorgangsArtWartung = anlagenart, HBezugsArtWartung1 = Anlagenart.Keine, HBezugsArtWartung2 = Anlagenart.Keine,
        Files = [new ArchivFiles { Id = id + 10, Revisions = [new ArchivFilesRevision { Id = id + 20, ArchivId = 1, Revision = 0, Dateiname = betreff + "." + dokumentTyp, Dateiendung = dokumentTyp, ErstelltAm = DateTime.Today, ErstelltVon = "ADMIN", IsUploaded = true }] }]
    };

    [Fact]
    public async Task Adresse_wird_per_Wort_und_Filterfeld_gefunden()
    {
        await using var host = new EsTestHost(Adressverwaltung);
        await SeedAdressenAsync(host);
        // The index must exist before addresses are pushed into it.
        await host.CreateIndexAsync(Index.Adressen);
        await PushAdresseAsync(host, "MUELLER");
        await PushAdresseAsync(host, "SCHMIDT");

        // Only MUELLER's name contains the word.
        Assert.Equal(["MUELLER"], await AdressenAsync(host, "haustechnik"));
        Assert.Equal(["MUELLER", "SCHMIDT"], await AdressenAsync(host, "hauptstraße"));
        // A field prefix limits the word to that field, and lower case still finds "Schmidt Bau".
        Assert.Equal(["SCHMIDT"], await AdressenAsync(host, "name:schmidt"));
        // Word and filter field must both match: the street fits both addresses, and adrges keeps
        // SCHMIDT.
        Assert.Equal(["SCHMIDT"], await AdressenAsync(host, "hauptstraße adrges:schmidt"));
        // Both conditions must hold, and "haustechnik" fits only MUELLER, so nothing is left.
        Assert.Empty(await AdressenAsync(host, "haustechnik adrges:SCHMIDT"));
        Assert.Empty(await AdressenAsync(host, "München"));
        var anzahl = await host.RunAsync<IVorgangSucheLocatorService, DtoVorgangSucheErgebnisKategorie>(s =>
            s.CountAsync(new DtoVorgangSucheAnzahl { Suchbegriff = "hauptstraße", LookupType = LookupType.Adresse }));
        // The count for the same term agrees with its two hits.
        Assert.Equal(2, anzahl.Anzahl);
    }

    [Fact]
    public async Task Artikel_wird_per_Wort_und_Katalog_gefunden()
    {
        await using var host = new EsTestHost(Artikel);
        await SeedArtikelAsync(host);
        await host.CreateIndexAsync(Index.Artikel);
        // The document id equals the article key.
        await IndexDocumentAsync(host, new EsArtikel { Schluessel = "DATA0001", Artikelnummer = "0001", Kurztext1 = "Kupferrohr 15 mm", Bereich = "DATA" }, "DATA0001");
        await IndexDocumentAsync(host, new EsArtikel { Schluessel = "DATA0002", Artikelnummer = "0002", Kurztext1 = "Stahlrohr 15 mm", Bereich = "DATA" }, "DATA0002");
        await IndexDocumentAsync(host, new EsArtikel { Schluessel = "SANI0001", Artikelnummer = "0001", Kurztext1 = "Kupferrohr 22 mm", Bereich = "SANI" }, "SANI0001");

        Assert.Equal(["DATA0001", "SANI0001"], await ArtikelAsync(host, "kupferrohr"));
        // The catalog keeps only Bereich SANI from the two copper pipes.
        Assert.Equal(["SANI0001"], await ArtikelAsync(host, "kupferrohr", "SANI"));
        // "15 mm" appears in both DATA texts, and the catalog also excludes SANI0001.
        Assert.Equal(["DATA0001", "DATA0002"], await ArtikelAsync(host, "15 mm", "DATA"));
        // Stahlrohr exists only in DATA.
        Assert.Empty(await ArtikelAsync(host, "stahlrohr", "SANI"));
        Assert.Empty(await ArtikelAsync(host, "Messingrohr"));
    }

    [Fact]
    public async Task Archiveintrag_wird_per_Wort_Dokumenttyp_und_Bezug_gefunden()
    {
        await using var host = new EsTestHost(Archiv);
        await SeedArchivAsync(host);
        await host.CreateIndexAsync(Index.Archiv);
        // Document ids "20" and "21" are the file ids produced by Header.
        await IndexDocumentAsync(host, new DtoArchiv
        {
            ArchivHeaderId = 10, ArchivFileId = 20, OrdnerId = 5, Betreff = "Wartungsprotokoll Heizung", DokumentTyp = "pdf",
            HVorgangsArt = (int)Bezugsart.Wartungsanlage, HVorgangsNr = "A-7", HVorgangsArtWartung = (int)Anlagenart.Anlage
        }, "20");
        await IndexDocumentAsync(host, new DtoArchiv
        {
            ArchivHeaderId = 11, ArchivFileId = 21, OrdnerId = 6, Betreff = "Rechnung Heizung", DokumentTyp = "docx",
            HVorgangsArt = (int)Bezugsart.Projekt, HVorgangsNr = "P-1", HVorgangsArtWartung = (int)Anlagenart.Keine
        }, "21");

        Assert.Equal(new[] { 10 }, await ArchivAsync(host, "wartungsprotokoll"));
        // Both subjects contain "Heizung".
        Assert.Equal(new[] { 10, 11 }, await ArchivAsync(host, "heizung"));
        Assert.Equal(new[] { 11 }, await ArchivAsync(host, "heizung", dokumentTyp: "docx"));
        Assert.Equal(new[] { 10 }, await ArchivAsync(host, "heizung", bezugsart: Bezugsart.Wartungsanlage, anlagenart: Anlagenart.Anlage, bezugsnummer: "A-7"));
        // The word fits only header 11 and the reference fits only header 10, so nothing matches
        // both.
        Assert.Empty(await ArchivAsync(host, "rechnung", bezugsart: Bezugsart.Wartungsanlage, anlagenart: Anlagenart.Anlage, bezugsnummer: "A-7"));
        Assert.Empty(await ArchivAsync(host, "Besprechung"));
    }

    [Fact]
    public async Task Aktivitaet_wird_beim_Anlegen_indexiert_und_per_Wort_Status_und_Filterfeld_gefunden()
    {
        await using var host = new EsTestHost(Aktivitaeten);
        await SeedAdressenAsync(host);
        await host.CreateIndexAsync(Index.Aktivitaeten);
        // No indexing call follows: creating the activity alone must make it searchable.
        var rueckruf = await AddAktivitaetAsync(host, "Rückruf wegen Angebot", "MUELLER", AktivitaetStatus.Offen);
        var nachfassen = await AddAktivitaetAsync(host, "Angebot nachfassen", "SCHMIDT", AktivitaetStatus.Erledigt);

        Assert.Equal(new[] { rueckruf }, await AktivitaetenAsync(host, "rückruf"));
        Assert.Equal(new[] { rueckruf, nachfassen }, await AktivitaetenAsync(host, "angebot"));
        // The status filter Erledigt keeps only nachfassen of the two "angebot" hits.
        Assert.Equal(new[] { nachfassen }, await AktivitaetenAsync(host, "angebot", AktivitaetenverwaltungSucheStatusFiltertyp.Erledigt));
        Assert.Equal(new[] { nachfassen }, await AktivitaetenAsync(host, "angebot adrges:SCHMIDT"));
        Assert.Empty(await AktivitaetenAsync(host, "rückruf adrges:SCHMIDT"));
        Assert.Empty(await AktivitaetenAsync(host, "Besprechung"));
        var anzahl = await host.RunAsync<IAktivitaetenverwaltungSucheService, DtoAktivitaetSearchResultAnzahlen>(s => s.CountAsync(new DtoSucheBase { Suchbegriff = "angebot" }));
        // The count splits the two "angebot" hits by status: rueckruf is open and nachfassen is
        // done.
        Assert.Equal((1, 1), (anzahl.Offen, anzahl.Erledigt));
    }

    [Fact]
    public async Task Schalter_aus_in_bnContrl_sucht_in_der_Datenbank()
    {
        // Nur die Artikelauswahl ist eingeschaltet: die übrigen Suchen gehen an die Datenbank, am Ersatz liegt kein Index.
        await using var host = new EsTestHost(Artikel);
        await SeedAdressenAsync(host);
        await SeedArtikelAsync(host);
        await SeedArchivAsync(host);
        // Reads the factory's switches in this order: addresses, activities, archive, articles.
        var flags = await host.RunAsync<IElasticSearchServiceFactory, bool[]>(f => Task.FromResult(new[]
            { f.IsElasticSearchAdressenAktiv, f.IsElasticSearchAktivitaetenAktiv, f.IsElasticSearchArchivAktiv, f.IsElasticSearchArtikelAktiv }));
        Assert.Equal([false, false, false, true], flags);

        var rueckruf = await AddAktivitaetAsync(host, "Rückruf wegen Angebot", "MUELLER", AktivitaetStatus.Offen);
        using var http = new HttpClient();
        Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync($"http://127.0.0.1:{host.Server.Port}/aktivitaeten")).StatusCode);

        Assert.Equal(["MUELLER"], await AdressenAsync(host, "Haustechnik"));
        Assert.Equal(new[] { rueckruf }, await AktivitaetenAsync(host, "Rückruf"));
        // Header 10 is found from the database row alone, with no document indexed.
        Assert.Equal(new[] { 10 }, await ArchivAsync(host, "Wartungsprotokoll"));
        // Die Artikelsuche ist eingeschaltet und findet ohne Index am Ersatz nichts, sondern meldet den Fehler des Servers.
        await Assert.ThrowsAsync<Alvedor.Api.Shared.Exceptions.AlvedorInvalidOperationException>(() => ArtikelAsync(host, "kupferrohr", "DATA"));
    }
}
