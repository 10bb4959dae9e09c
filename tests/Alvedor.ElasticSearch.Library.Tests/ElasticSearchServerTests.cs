/*
 * Runs IndexService and SearchService against an ElasticSearchServer started in-process for each
 * test. xUnit calls InitializeAsync before each test and DisposeAsync after it. IndiziereAsync
 * creates the index and alias only where the mandant has none, then indexes the documents.
 * SucheAsync returns the sorted keys of the hits, so assertions do not depend on hit order. There
 * is one test per document type for free text, single-field and condition searches, including
 * separation between mandants. Two more tests cover index generations and alias handling, and the
 * server's raw HTTP behaviour.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Alvedor.ElasticSearch.Library.Services;
using Alvedor.Stubs.ElasticSearchServer;
using Xunit;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.ElasticSearch.Library.Tests;

/// <summary>
/// IndexService und SearchService (so gebaut wie 004s ElasticSearchServiceFactory: Server, Port, Benutzer, Passwort, Mandant)
/// gegen den Elasticsearch-Ersatz aus stubs/ElasticSearchServer, je Test ein eigener Server auf einem freien Port.
/// </summary>
public class ElasticSearchServerTests : IAsyncLifetime
{
    /// <summary>
    /// Passed with every indexed document; no test reads it back.
    /// </summary>
    private const string DbPfad = "SQL:|srv01|alvedor";
    private ElasticSearchServer _server;

    public Task InitializeAsync()
    {
        // Port 0 lets the server choose a free port, and _server.Port reports the one it took.
        _server = ElasticSearchServer.Start(0);
        return Task.CompletedTask;
    }

    public Task DisposeAsync() => _server.StopAsync();

    /// <summary>
    /// A service is built per call. Another mandant name addresses that mandant's data, which the
    /// first test relies on to check separation.
    /// </summary>
    private IndexService IndexService(string mandant = "M1") => new("http://127.0.0.1", _server.Port.ToString(), "elastic", "geheim", mandant);

    private SearchService SearchService(string mandant = "M1") => new("http://127.0.0.1", _server.Port.ToString(), "elastic", "geheim", mandant);

    private async Task IndiziereAsync<T>(Index index, string mandant, params T[] dokumente) where T : DtoDocument
    {
        var service = IndexService(mandant);
        // Index and alias are created only when the mandant has no index yet, so a second call
        // adds documents to the existing generation.
        if ((await service.GetIndicesAsync(index)).Any() == false)
        {
            await service.CreateIndexAsync(index);
            await service.CreateOrUpdateAliasAsync(index);
        }

        foreach (var dokument in dokumente)
            await service.IndexDocumentAsync(dokument, Guid.NewGuid().ToString("N"), DateTime.Now, DbPfad);
    }

    private async Task<string[]> SucheAsync<T, TFeld, TCondition>(DtoSearchParameter<T, TFeld, TCondition> parameter, Func<T, object> schluessel, string mandant = "M1")
        where T : DtoDocument where TFeld : struct =>
        (await SearchService(mandant).SearchAsync(parameter)).Treffer.Select(t => schluessel(t.Ergebnis).ToString()).Order().ToArray();

    /// <summary>
    /// Builds a condition with exactly one filter of the given type and value.
    /// </summary>
    private static DtoAdresseCondition AdressFilter(string typ, string wert) => new() { Filters = [new DtoConditionFilter { Typ = typ, Value = wert }] };

    [Fact]
    public async Task Adresse_wird_per_Wort_Feld_und_Filter_gefunden_und_nur_im_eigenen_Mandanten()
    {
        await IndiziereAsync(Index.Adressen, "M1",
            new DtoAdresse { AdrNrGes = "MUELLER", Name = "Müller Haustechnik", Ort = "Hamburg", Plz = "20095" },
            new DtoAdresse { AdrNrGes = "SCHMIDT", Name = "Schmidt Bau", Ort = "Berlin", Plz = "10115" });
        await IndiziereAsync(Index.Adressen, "M2", new DtoAdresse { AdrNrGes = "KRAUSE", Name = "Krause", Ort = "Hamburg" });

        Func<DtoAdresse, object> adrNr = a => a.AdrNrGes;
        // The same lowercase term finds only MUELLER in M1 and only KRAUSE in M2.
        Assert.Equal(["MUELLER"], await SucheAsync(new DtoSearchParameterAdresse { Suchbegriff = "hamburg" }, adrNr));
        Assert.Equal(["KRAUSE"], await SucheAsync(new DtoSearchParameterAdresse { Suchbegriff = "hamburg" }, adrNr, "M2"));
        Assert.Equal(["SCHMIDT"], await SucheAsync(new DtoSearchParameterAdresse { Suchbegriff = "Schmidt", Feld = AdressenFelder.Name }, adrNr));
        // With an empty search term, the plz filter "200" matches "20095" as a prefix.
        Assert.Equal(["MUELLER"], await SucheAsync(new DtoSearchParameterAdresse { Suchbegriff = "", Einschraenkung = AdressFilter("plz", "200") }, adrNr));
        Assert.Equal(["SCHMIDT"], await SucheAsync(new DtoSearchParameterAdresse { Suchbegriff = "bau", Einschraenkung = AdressFilter("adrges", "schmidt") }, adrNr));
        // The ort filter "Ber" excludes the Hamburg hit, so filter and term must both match.
        Assert.Empty(await SucheAsync(new DtoSearchParameterAdresse { Suchbegriff = "Hamburg", Einschraenkung = AdressFilter("ort", "Ber") }, adrNr));
        Assert.Empty(await SucheAsync(new DtoSearchParameterAdresse { Suchbegriff = "München" }, adrNr));
        // The address is indexed under a random id, yet it is found by "MUELLER".
        Assert.Equal("Hamburg", (await SearchService().GetDocumentByIdAsync<DtoAdresse>(Index.Adressen, "MUELLER")).Ort);
    }

    [Fact]
    public async Task Artikel_wird_per_Wort_Feld_und_Katalog_gefunden()
    {
        await IndiziereAsync(Index.Artikel, "M1",
            new DtoArtikel { Schluessel = "K15", Artikelnummer = "4711", Kurztext1 = "Kupferrohr 15 mm", Bereich = "SANITAER" },
            new DtoArtikel { Schluessel = "S15", Artikelnummer = "4712", Kurztext1 = "Stahlrohr 15 mm", Bereich = "HEIZUNG" });

        Func<DtoArtikel, object> schluessel = a => a.Schluessel;
        Assert.Equal(["K15"], await SucheAsync(new DtoSearchParameterArtikel { Suchbegriff = "kupferrohr" }, schluessel));
        // "15 mm" occurs in both short texts. The catalog restriction below keeps only the entry
        // whose Bereich is HEIZUNG.
        Assert.Equal(["K15", "S15"], await SucheAsync(new DtoSearchParameterArtikel { Suchbegriff = "15 mm" }, schluessel));
        Assert.Equal(["S15"], await SucheAsync(new DtoSearchParameterArtikel { Suchbegriff = "4712", Feld = ArtikelFelder.Artikelnummer }, schluessel));
        Assert.Equal(["S15"], await SucheAsync(new DtoSearchParameterArtikel { Suchbegriff = "15 mm", Einschraenkung = new DtoArtikelCondition { Kataloge = ["HEIZUNG"] } }, schluessel));
        Assert.Empty(await SucheAsync(new DtoSearchParameterArtikel { Suchbegriff = "Messingrohr" }, schluessel));
    }

    [Fact]
    public async Task Archiveintrag_wird_per_Wort_Ordner_Dokumenttyp_und_Bezug_gefunden()
    {
        await IndiziereAsync(Index.Archiv, "M1",
            new DtoArchiv { ArchivFileId = 1, OrdnerId = 5, Betreff = "Wartungsprotokoll Heizung", DokumentTyp = "pdf", HVorgangsArt = 4, HVorgangsNr = "MUELLER", HVorgangsArtWartung = 2 },
            new DtoArchiv { ArchivFileId = 2, OrdnerId = 6, Betreff = "Rechnung Heizung", DokumentTyp = "docx", HVorgangsArt = 1, HVorgangsNr = "R-100" });

        Func<DtoArchiv, object> fileId = a => a.ArchivFileId;
        Assert.Equal(["1"], await SucheAsync(new DtoSearchParameterArchiv { Suchbegriff = "wartungsprotokoll" }, fileId));
        Assert.Equal(["2"], await SucheAsync(new DtoSearchParameterArchiv { Suchbegriff = "heizung", Einschraenkung = new DtoArchivCondition { OrdnerIds = [6] } }, fileId));
        // "PDF" matches the stored "pdf", so document types compare without case.
        Assert.Equal(["1"], await SucheAsync(new DtoSearchParameterArchiv { Suchbegriff = "heizung", Einschraenkung = new DtoArchivCondition { DokumentTypen = ["PDF"] } }, fileId));
        // The Bezug with art 4 and number "MUELLER" matches entry 1's HVorgangsArt and
        // HVorgangsNr.
        Assert.Equal(["1"], await SucheAsync(new DtoSearchParameterArchiv
        {
            Suchbegriff = "heizung",
            Einschraenkung = new DtoArchivCondition { OcrSearch = true, Bezuege = [new DtoArchivConditionBezug { BezugArt = 4, BezugNummer = "MUELLER" }] }
        }, fileId));
        // "rechnung" occurs only in folder 6, so restricting to folder 5 leaves no hit.
        Assert.Empty(await SucheAsync(new DtoSearchParameterArchiv { Suchbegriff = "rechnung", Einschraenkung = new DtoArchivCondition { OrdnerIds = [5] } }, fileId));
    }

    [Fact]
    public async Task Aktivitaet_wird_per_Wort_Phrase_Status_Eigentuemer_und_Filter_gefunden()
    {
        await IndiziereAsync(Index.Aktivitaeten, "M1",
            new DtoAktivitaet { AktivitaetenId = 1, Betreff = "Rückruf wegen Angebot", Status = 100, Eigentuemer = "ABC", AdrNrGes = "MUELLER" },
            new DtoAktivitaet { AktivitaetenId = 2, Betreff = "Angebot nachfassen", Status = 300, Eigentuemer = "XYZ" });

        Func<DtoAktivitaet, object> id = a => a.AktivitaetenId;
        DtoSearchParameterAktivitaet Suche(string begriff, DtoAktivitaetCondition condition = null) => new() { Suchbegriff = begriff, Einschraenkung = condition };
        Assert.Equal(["1"], await SucheAsync(Suche("rückruf"), id));
        Assert.Equal(["1", "2"], await SucheAsync(Suche("angebot"), id));
        // A quoted phrase must keep its word order: "wegen Angebot" matches and the reversed
        // phrase does not.
        Assert.Equal(["1"], await SucheAsync(Suche("\"wegen Angebot\""), id));
        Assert.Empty(await SucheAsync(Suche("\"Angebot wegen\""), id));
        // Per these assertions, Erledigt selects the entry with Status 300 and Offen the one with
        // 100, the latter even with an empty term.
        Assert.Equal(["2"], await SucheAsync(Suche("angebot", new DtoAktivitaetCondition { Status = AktivitaetConditionStatus.Erledigt }), id));
        Assert.Equal(["1"], await SucheAsync(Suche("", new DtoAktivitaetCondition { Status = AktivitaetConditionStatus.Offen }), id));
        // Owner "xyz" matches "XYZ" regardless of case.
        Assert.Equal(["2"], await SucheAsync(Suche("angebot", new DtoAktivitaetCondition { Eigentuemer = "xyz" }), id));
        Assert.Equal(["1"], await SucheAsync(Suche("angebot", new DtoAktivitaetCondition { Filters = [new DtoConditionFilter { Typ = "adrges", Value = "mueller" }] }), id));
        Assert.Empty(await SucheAsync(Suche("Besprechung"), id));
    }

    [Fact]
    public async Task Indexgenerationen_Alias_Einstellungen_und_Statistik()
    {
        var service = IndexService();
        // The first generation is "artikel_1", and the alias is pointed at it before the document
        // is indexed.
        Assert.Equal("artikel_1", await service.CreateIndexAsync(Index.Artikel));
        Assert.Equal("artikel_1", await service.CreateOrUpdateAliasAsync(Index.Artikel));
        await service.IndexDocumentAsync(new DtoArtikel { Schluessel = "K15" }, "K15", DateTime.Now, DbPfad);
#pragma warning disable CS0618 // IsIndexingAsync (range auf @timestamp, sort) ist veraltet, aber noch Teil der Schnittstelle.
        Assert.True(await service.IsIndexingAsync<DtoArtikel>(Index.Artikel));
#pragma warning restore CS0618
        // A second CreateIndexAsync makes "artikel_2", while the alias stays on "artikel_1" until
        // it is moved.
        Assert.Equal("artikel_2", await service.CreateIndexAsync(Index.Artikel));

        // The newest index that is not yet the alias target was just created, so it counts as
        // older than zero but not older than one hour.
        Assert.True(await service.IsNonSearchIndexOlderThanAsync<DtoArtikel>(Index.Artikel, TimeSpan.Zero, 0));
        Assert.False(await service.IsNonSearchIndexOlderThanAsync<DtoArtikel>(Index.Artikel, TimeSpan.FromHours(1), 0));
        // Reindexing is reported while a newer index exists that the alias does not point to.
        Assert.True(await service.IsCurrentlyReindexingAsync<DtoArtikel>(Index.Artikel));
        Assert.Equal("artikel_2", await service.CreateOrUpdateAliasAsync(Index.Artikel));
        // After the alias moves to "artikel_2" the count is 0, because the one document went into
        // "artikel_1".
        Assert.Equal(0, await service.CountAsync<DtoArtikel>(Index.Artikel));

        await service.SetRefreshIntervallAsync(Index.Artikel, "30s");
        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_server.Port}") };
        var settings = JsonNode.Parse(await http.GetStringAsync("/artikel/_settings"));
        // The settings are requested through the alias name but come back keyed by the concrete
        // index "artikel_2".
        Assert.Equal("30s", settings["artikel_2"]["settings"]["index"]["refresh_interval"].ToString());

        var indizes = (await service.GetIndicesAsync(Index.Artikel)).ToList();
        // Indices are listed newest first. Only "artikel_2" is the alias target, and only
        // "artikel_1" holds the document.
        Assert.Equal(["artikel_2", "artikel_1"], indizes.Select(i => i.Name));
        Assert.Equal([true, false], indizes.Select(i => i.AliasTarget));
        Assert.Equal([0L, 1L], indizes.Select(i => i.Count));
    }

    [Fact]
    public async Task Server_nimmt_gzip_an_meldet_sich_als_Elasticsearch_und_weist_Unbekanntes_ab()
    {
        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_server.Port}") };
        var gzip = new MemoryStream();
        // The GZipStream must be disposed before ToArray so the compressed data is complete, and
        // leaveOpen keeps the MemoryStream usable.
        using (var zip = new GZipStream(gzip, CompressionLevel.Fastest, true))
            zip.Write(Encoding.UTF8.GetBytes("{\"name\":\"Gzip Test\"}"));
        // Raw HTTP bypasses the library: the body is gzip-compressed and marked with
        // Content-Encoding, so the server has to decompress it.
        var put = new HttpRequestMessage(HttpMethod.Put, "/adressen/_doc/1") { Content = new ByteArrayContent(gzip.ToArray()) };
        put.Content.Headers.ContentType = new("application/json");
        put.Content.Headers.ContentEncoding.Add("gzip");

        var response = await http.SendAsync(put);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("Elasticsearch", response.Headers.GetValues("X-Elastic-Product").Single());

        async Task<HttpResponseMessage> SucheAsync(string query) =>
            await http.PostAsync("/adressen/_search", new StringContent($"{{\"query\":{query}}}", Encoding.UTF8, "application/json"));
        var treffer = JsonNode.Parse(await (await SucheAsync("{\"match\":{\"name\":\"gzip\"}}")).Content.ReadAsStringAsync());
        // The match query for "gzip" finds the name "Gzip Test", which shows the compressed body
        // was stored.
        Assert.Equal(1, treffer["hits"]["total"]["value"].GetValue<int>());
        // A query_string query gets 400, and an index that was never created gets 404 for
        // _settings.
        Assert.Equal(HttpStatusCode.BadRequest, (await SucheAsync("{\"query_string\":{\"query\":\"gzip\"}}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync("/archiv/_settings")).StatusCode);
    }
}
