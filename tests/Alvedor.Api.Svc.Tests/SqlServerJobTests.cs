using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Entities.Artikelverzeichnis;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Katalogssteuerdatei;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.EntityFramework;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Artikel;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Models.Artikel.Entities;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.Textbaustein;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.Textbausteinverwaltung.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Svc.Jobs;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;
using Xunit;

namespace Alvedor.Api.Svc.Tests;

/// <summary>
/// Die Jobs und Dienste, deren eigenes T-SQL (Stapel-MERGE, rekursive CTEs, declare/select @x, IF OBJECT_ID, Schreiben in zwei Datenbanken)
/// nur SQL Server ausführt: über die Registrierungen des Programms (SQL Server) gegen den Ersatz aus stubs/SqlServer, der einmal für die Klasse
/// läuft. Angemeldet ist MAX (Mandant default, mit Zugang und eigenen Rechten), im Archiv ADMIN; jeder Test endet ohne Fehler des Ersatzes.
/// </summary>
public sealed class SqlServerJobTests(SqlServerStandInHost fixture) : IClassFixture<SqlServerStandInHost>, IAsyncLifetime
{
    private const string ArchivDatenbank = "ALV_Archiv2026";
    private int _fehlerVorher;

    public async Task InitializeAsync()
    {
        _fehlerVorher = fixture.Errors.Count();
        if (fixture.Provider != null)
        {
            return;
        }

        fixture.BuildProvider();
        // je Zeile ein Speichern (ohne Stapel), damit nur der Test zum Stapel-MERGE davon abhängt
        LogFirmen firma = await AddAsync(new LogFirmen { FirmenKuerzel = "default", FirmenBezeichnung = "Beispielfirma" });
        LogBenutzer max = await AddAsync(new LogBenutzer { Anmeldekuerzel = "MAX", Aktiv = true, EigeneRechte = true });
        await AddAsync(new LogFirmenZugang { BenutzerId = max.Id, FirmenId = firma.FirmenId });
        foreach (Recht recht in new[] { Recht.SETUP_WORKFLOWMANAGEMENT, Recht.AktivitaetenverwaltungAnzeigen })
        {
            await AddAsync(new LogRechte { BenutzerId = max.Id, RechteId = (int)recht, Recht = (int)RechtLevel.Schreiben, Gruppenrecht = false });
        }
    }

    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public async Task WartungVorschauJobSummiertVertraegeUndAuftragspositionenJeAnlage()
    {
        DateTime heute = DateTime.Today, monat = new(heute.Year, heute.Month, 1);
        await fixture.SeedAsync(ctx =>
        {
            var abteilung = new ErlGrp { Bezeichnung = "Kundendienst" };
            // Vertrag quartalsweise 300, Auftrag des Monats mit 100 + 50 (die Zwischensumme zählt nicht); A-2: monatlich 100, Auftrag mit 80
            foreach ((string anlage, int zyklus, decimal betrag, double[] positionen) in new[] { ("A-1", 3, 300m, new[] { 100d, 50d }), ("A-2", 1, 100m, new[] { 80d }) })
            {
                ctx.WartungAnlagen.Add(new WartungAnlage { AnlagenNr = anlage, Bezeichnung = "Kessel " + anlage, Abteilung = abteilung, ErfasstUser = "MAX" });
                ctx.WartungVertraege.Add(new WartungVertraegeAnlage
                {
                    VertragsNr = "V" + anlage, AnlagenNummer = anlage, Anlagenart = Anlagenart.Anlage, VertragZurueck = true, AbrechnungNachErbrachterLeistung = false,
                    Beginn = monat.AddYears(-1), Rechnungsmonat = heute.Month, Rechnungszyklus = zyklus, Betrag = betrag
                });
                ctx.RegieWartung.Add(new RegieWartung
                {
                    ProjNr = "W" + anlage, Wartung = true, Anlagennummer = anlage, Anlagenart = Anlagenart.Anlage, Herkunft = Herkunft.Intervall,
                    IntervallAusfuehrungDatum = heute, AuftragStatus = RegieHauptStatus.Abgeschlossen
                });
                ctx.RegiePos.AddRange(positionen.Select((gp, i) => new RegiePos { PosKey = $"W{anlage}|{i}", PosProj = "W" + anlage, PosSaKZ = "P", PosSaSZ = "N", PosGP = gp }));
                ctx.RegiePos.Add(new RegiePos { PosKey = $"W{anlage}|Z", PosProj = "W" + anlage, PosSaKZ = "P", PosSaSZ = "Z", PosGP = 999 });
            }
        });

        await RunJobAsync<WartungVorschauJob>();

        Assert.Empty(fixture.Errors.Skip(_fehlerVorher));
        var vorschau = await fixture.RunAsync<IAlvedorContext, List<(string, int, decimal, decimal)>>(null, async ctx =>
            (await ctx.WartungVorschau.Include(v => v.Monate).OrderBy(v => v.AnlageNr).ToListAsync())
            .Select(v => (v.AnlageNr, v.Monate.Count, v.Monate.Single(m => m.Datum == monat).Betrag, v.Monate.Sum(m => m.Betrag))).ToList());
        Assert.Equal(new[] { ("A-1", 12, 450m, 1350m), ("A-2", 12, 180m, 1280m) }, vorschau);
    }

    [Fact]
    public async Task FuenfNeueAktivitaetenInEinemSpeichernBekommenIhreSchluesselInDerReihenfolge()
    {
        List<WflowAktivitaeten> neu = Enumerable.Range(1, 5).Select(i => Aktivitaet($"Stapel {i}")).ToList();
        await fixture.SeedAsync(ctx => ctx.WflowAktivitaeten.AddRange(neu));

        List<int> ids = neu.Select(a => a.AktivitaetenId).ToList();
        Assert.True(ids[0] > 0 && ids.Zip(ids.Skip(1)).All(p => p.First < p.Second), string.Join(",", ids));
        var gelesen = await fixture.RunAsync<IAlvedorContext, List<(int, string)>>(null, async ctx =>
            (await ctx.WflowAktivitaeten.Where(a => ids.Contains(a.AktivitaetenId)).OrderBy(a => a.AktivitaetenId).Select(a => new { a.AktivitaetenId, a.Betreff }).ToListAsync())
            .Select(a => (a.AktivitaetenId, a.Betreff)).ToList());
        Assert.Equal(neu.Select(a => (a.AktivitaetenId, a.Betreff)), gelesen);
        Assert.Empty(fixture.Errors.Skip(_fehlerVorher));
    }

    [Fact]
    public async Task TextbausteinVerzeichnisseKommenAlsBaumDesBenutzers()
    {
        async Task<int> Verzeichnis(int parent, string bezeichnung, string benutzer = null) => (await AddAsync(new KategorienVerzeichnisStrukturTextbausteine
        {
            ParentId = parent, KategorieKey = bezeichnung[..3], KategorieBez = bezeichnung, BenutzerId = benutzer
        })).IdVz;
        int allgemein = await Verzeichnis(0, "Allgemein");
        await Verzeichnis(await Verzeichnis(allgemein, "Heizung"), "Kessel");
        await Verzeichnis(allgemein, "Ottos Ordner", "OTTO");
        await Verzeichnis(0, "Eigene", "MAX");
        await Verzeichnis(0, "Fremde", "OTTO");

        var baum = await fixture.RunAsync<ITextbausteinService, IEnumerable<DtoTextbausteinVerzeichnis>>("MAX", s => s.LoadVerzeichnisAsync());

        Assert.Equal("Allgemein(Heizung(Kessel)),Eigene", Baum(baum, v => v.KategorieBezeichnung, v => v.Children));
        Assert.Empty(fixture.Errors.Skip(_fehlerVorher));
    }

    [Fact]
    public async Task ArtikelVerzeichnisseKommenAlsBaumDesKatalogs()
    {
        async Task<int> Verzeichnis(int parent, string bezeichnung, string katalog = null)
            => (await AddAsync(new ArtVerzeichnisStruktur { ParentId = parent, Bezeichnung = bezeichnung, KatalogBezug = katalog })).IdVz;
        int kupfer = await Verzeichnis(await Verzeichnis(await Verzeichnis(0, "global"), "Rohre"), "Kupfer");
        await Verzeichnis(0, "favoriten");
        await Verzeichnis(0, "SANI-Sonder", "SANI");
        await Verzeichnis(0, "ELEK-Sonder", "ELEK");
        await Verzeichnis(0, "fremd");
        await AddAsync(new ArtVerzeichnisDetails { VerzeichnisId = kupfer, Bezugsnummer = "0001|0002", BezugsArt = Bezugart.VonBis, BezugsKatalog = "SANI" });
        await AddAsync(new ArtVerzeichnisDetails { VerzeichnisId = kupfer, Bezugsnummer = "LB|7", BezugsArt = Bezugart.Einzeln, BezugsKatalog = "SANI" });

        var baum = await fixture.RunAsync<IArtikelVerzeichnisService, IEnumerable<DtoArtikelVerzeichnis>>("MAX", s => s.LoadVerzeichnisAsync("SANI"));

        Assert.Equal("SANI-Sonder,favoriten,global(Rohre(Kupfer[0001|0002]))",
            Baum(baum, v => v.Bezeichnung + string.Concat(v.VerzeichnisDetails.Select(d => $"[{d.Bezugsnummer}]")), v => v.Children));

        // der nächtliche Index der App: mit Strukturartikeln die Artikel des Baums (Katalog SANI in ALVEDOR_Artikel)
        string[] pfad = fixture.Provider.GetRequiredService<IDbConnectionStringHelper>().GetDatenbankPfadForDbFamily(DatabaseFamily.Katalogssteuerdatei).Split('|');
        pfad[2] = SqlServerSchema.Program.ArtikelDatabase;
        await AddAsync(new Katalog { DatName = "Sanitär", KatZ1 = "SANI", Pfad1 = string.Join("|", pfad) });
        await AddAsync(new GrdFelde
        {
            GrdNummer = "MOBV2KatalogSync", Typ = GrunddatenTyp.ModulUebergreifend, Mandant = "default", GrdInhalt = """{"Strukturartikel":true,"MaxArtikel":100}"""
        });
        using (fixture.Provider.GetRequiredService<IArtikelDbContextFactory>().GetDbContext("SANI", out IArtikelDbContext artikel))
        {
            artikel.ArtSatzA.AddRange(new[] { "0001", "0002", "0003" }.Select(nr => new ArtSatzA { Schluessel = "SANI" + nr, Bereich = "SANI", Artikelnummer = nr }));
            await ((DbContext)artikel).SaveChangesAsync();
            await RunJobAsync<MobilerMonteurArtikelsyncIndexJob>();
            Assert.Equal(["SANI0001", "SANI0002"], await artikel.ArtikelToSyncMobilerMonteur.Select(a => a.Schluessel).OrderBy(a => a).ToListAsync());
        }

        Assert.Empty(fixture.Errors.Skip(_fehlerVorher));
    }

    [Fact]
    public async Task AktivitaetenVerknuepfungenWerdenAngelegtAlsBaumGeladenUndEntfernt()
    {
        int art = (await AddAsync(new WflowArten { Art = "Rückruf" })).ArtId;
        var id = new Dictionary<string, int>();
        foreach (string betreff in new[] { "A", "B", "C", "D" })
        {
            id[betreff] = (await AddAsync(Aktivitaet(betreff, art))).AktivitaetenId;
        }

        Task Verknuepfen(string parent, string child) => fixture.RunAsync<IAktivitaetenVerknuepfungService>("MAX", s => s.AddVerknuepfungAsync(id[parent], id[child]));
        async Task<string> Laden(string aktivitaet) => Baum(new[] { await fixture.RunAsync<IAktivitaetenverwaltungService, DtoVerknuepfungAktivitaet>("MAX",
            s => s.LoadVerknuepfungenAsync(id[aktivitaet])) }, v => v.Betreff, v => v.Children);
        await Verknuepfen("A", "B");
        await Verknuepfen("A", "C");
        await Verknuepfen("B", "D");

        // von jedem Blatt aus der ganze Baum ab der Wurzel
        Assert.Equal("A(B(D),C)", await Laden("D"));
        Assert.Equal("A(B(D),C)", await Laden("C"));

        await fixture.RunAsync<IAktivitaetenVerknuepfungService>("MAX", s => s.DeleteVerknuepfungAsync(id["A"], id["C"]));
        Assert.Equal("A(B(D))", await Laden("D"));
        Assert.Equal("C", await Laden("C"));
        Assert.Empty(fixture.Errors.Skip(_fehlerVorher));
    }

    [Fact]
    public async Task ArchivOrdnerZeigenIhreEintraegeSamtDenenDerUnterordner()
    {
        // Kunden (1 Eintrag) > Verträge (2) > 2026 (1), Kunden > Rechnungen (1, ein gelöschter zählt nicht)
        int kunden = 0, vertraege = 0, jahr = 0, rechnungen = 0;
        await fixture.SeedAsync(ctx =>
        {
            int Ordner(int parent, string name)
            {
                var ordner = new ArchivVerzeichnis { ParentId = parent, Bezeichnung = name, ErstelltVon = "ADMIN", ErstelltAm = DateTime.Now };
                ctx.ArchivVerzeichnis.Add(ordner);
                ((DbContext)ctx).SaveChanges();
                return ordner.Id;
            }

            void Eintrag(int ordner, bool geloescht = false) => ctx.ArchivHeader.Add(new ArchivHeader
            {
                Betreff = "Dokument", OrdnerId = ordner, StrukturFix = 0, Geloescht = geloescht, ErstelltVon = "ADMIN", ErstelltAm = DateTime.Now,
                ArchivVerzeichnisLink = new ArchivVerzeichnisLink { VerzeichnisId = ordner }
            });

            kunden = Ordner(0, "Kunden");
            vertraege = Ordner(kunden, "Verträge");
            jahr = Ordner(vertraege, "2026");
            rechnungen = Ordner(kunden, "Rechnungen");
            Eintrag(kunden);
            Eintrag(vertraege);
            Eintrag(vertraege);
            Eintrag(jahr);
            Eintrag(rechnungen);
            Eintrag(rechnungen, geloescht: true);
        });

        var wurzel = await fixture.RunAsync<IArchivService, DtoArchivVerzeichnis>("ADMIN", s => s.LoadVerzeichnisAsync(null, null, null, 0, null));
        Assert.Equal(5, wurzel.BenutzerOrdner.Single(o => o.Id == kunden).AnzahlEintraege);

        var ordner = await fixture.RunAsync<IArchivService, DtoArchivVerzeichnis>("ADMIN", s => s.LoadVerzeichnisAsync(null, null, null, kunden, null));
        Assert.Equal(1, ordner.AnzahlEintraege);
        Assert.Equal([("Rechnungen", 1), ("Verträge", 3)], ordner.BenutzerOrdner.Select(o => (o.Bezeichnung, o.AnzahlEintraege)));
        Assert.Empty(fixture.Errors.Skip(_fehlerVorher));
    }

    [Fact]
    public async Task ArchivUploadLiefertDieselbenBytesZurueckUndLoeschenEntferntDenBlob()
    {
        string archivPfad;
        using (IServiceScope scope = fixture.Provider.CreateScope())
        {
            // die Blob-Tabelle in der Jahres-Archivdatenbank auf dem Server der Familie Archivdaten
            SqlServerSchema.Program.CreateArchivTable(scope.ServiceProvider.GetRequiredService<IConfiguration>()["PathBnWin"], ArchivDatenbank);
            string[] pfad = scope.ServiceProvider.GetRequiredService<IDbConnectionStringHelper>().GetDatenbankPfadForDbFamily(DatabaseFamily.Archivdaten).Split('|');
            pfad[2] = ArchivDatenbank;
            archivPfad = string.Join("|", pfad);
        }

        // das aktive Archiv (Attribut 0) mit Lizenz: dann prüft der Upload den EAN-Code der Archivdatenbank (GetEanCodeAsync)
        int archivId = 0, ordnerId = 0;
        await fixture.SeedAsync(ctx =>
        {
            var archiv = new Archive { Name = "Archiv 2026", Pfad = archivPfad, Attribut = 0, ErstelltVon = "ADMIN", ErstelltAm = DateTime.Now };
            var ordner = new ArchivVerzeichnis { ParentId = 0, Bezeichnung = "Uploads" };
            ctx.Archive.Add(archiv);
            ctx.ArchivVerzeichnis.Add(ordner);
            ((DbContext)ctx).SaveChanges();
            ((DbContext)ctx).Set<AlvedorLizenz>().Add(new AlvedorLizenz { LizenzNr = archiv.Id + 13779828 });
            (archivId, ordnerId) = (archiv.Id, ordner.Id);
        });

        byte[] inhalt = Encoding.UTF8.GetBytes("Prüfbericht Anlage 7\r\n").Concat(Enumerable.Range(0, 300).Select(i => (byte)i)).ToArray();
        using var datei = new MemoryStream(inhalt);
        var neu = await fixture.RunAsync<IArchivUploadService, DtoAddArchivEintragResult>("ADMIN", s => s.AddEintragAsync(
            "bericht.txt", datei, null, null, null, null, null, null, null, null, null, ordnerId, "Prüfbericht", null, "Bericht",
            null, null, null, null, null, [], [], [], []));

        var revision = await fixture.RunAsync<IAlvedorContext, ArchivFilesRevision>(null, ctx => ctx.ArchivFilesRevision.Include(r => r.ArchivFile).SingleAsync(r => r.Id == neu.RevisionId));
        Assert.Equal((neu.ArchivHeader, 0, "bericht.txt", "txt", (long?)inhalt.Length, archivId),
            (revision.ArchivFile.ArchivHeaderId, revision.Revision, revision.Dateiname, revision.Dateiendung, revision.SizeInByte, revision.ArchivId));
        // Prüfsumme mit Lizenz: MD5 über (MD5 der Datei + EAN-Code, ohne CleanupLog keiner)
        string md5 = Convert.ToHexString(MD5.HashData(inhalt));
        Assert.Equal([(archivId, Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(md5))))], await BlobAsync(archivPfad, neu.RevisionId));

        var download = await fixture.RunAsync<IArchivService, DtoImage>("ADMIN", s => s.LoadDateiAsync(neu.RevisionId));
        Assert.False(download.BrokenDummyImage);
        Assert.Equal(inhalt, download.Bild.ToArray());

        // vom Ersteller hochgeladen: Löschen entfernt Eintrag und Datei
        await fixture.RunAsync<IArchivUploadService>("ADMIN", s => s.DeleteEintragAsync(neu.ArchivHeader));
        Assert.False(await fixture.RunAsync<IAlvedorContext, bool>(null, ctx => ctx.ArchivHeader.AnyAsync(h => h.Id == neu.ArchivHeader)));
        Assert.Empty(await BlobAsync(archivPfad, neu.RevisionId));
        Assert.Empty(fixture.Errors.Skip(_fehlerVorher));
    }

    private static WflowAktivitaeten Aktivitaet(string betreff, int? art = null) => new()
    {
        Vorgang = AktivitaetVorgangsart.Adresse, VorgangsNr = "KUNDE1", Betreff = betreff, ArtId = art, EigentuemerId = "MAX", DatumErfasst = DateTime.Today
    };

    /// <summary>Wie der Scheduler: den Job aus der Fabrik (Mandanten aus LogFirmen), ausführen, zurückgeben.</summary>
    private async Task RunJobAsync<TJob>() where TJob : IJob
    {
        var factory = fixture.Provider.GetRequiredService<AlvedorJobFactory>();
        var bundle = new TriggerFiredBundle(JobBuilder.Create<TJob>().Build(), (IOperableTrigger)TriggerBuilder.Create().StartNow().Build(), null, false,
            DateTimeOffset.UtcNow, DateTimeOffset.UtcNow, null, null);
        IJob job = factory.NewJob(bundle, null);
        await job.Execute(new JobExecutionContextImpl(null, bundle, job));
        factory.ReturnJob(job);
    }

    /// <summary>Speichert eine Zeile für sich und gibt sie mit ihrem erzeugten Schlüssel zurück.</summary>
    private async Task<T> AddAsync<T>(T entity) where T : class
    {
        await fixture.SeedAsync(ctx => ((DbContext)ctx).Add(entity));
        return entity;
    }

    /// <summary>Der Baum als Text, Geschwister nach Namen (ordinal): "A(B(D),C)".</summary>
    private static string Baum<T>(IEnumerable<T> knoten, Func<T, string> name, Func<T, IEnumerable<T>> kinder)
        => string.Join(",", knoten.OrderBy(name, StringComparer.Ordinal).Select(k => name(k) + (kinder(k).Any() ? $"({Baum(kinder(k), name, kinder)})" : "")));

    /// <summary>Die Zeile der Revision in ArchivDateiBlob (fkArchive, CheckHash), direkt über SqlClient.</summary>
    private async Task<(int, string)[]> BlobAsync(string archivPfad, int revisionId)
    {
        await using var connection = new SqlConnection(fixture.Provider.GetRequiredService<IDbConnectionStringHelper>().BuildStandardSqlConnectionString(archivPfad));
        await connection.OpenAsync();
        await using var command = new SqlCommand("SELECT fkArchive, CheckHash FROM [dbo].[ArchivDateiBlob] WHERE fkArchivFilesRevision = @id", connection);
        command.Parameters.AddWithValue("@id", revisionId);
        await using SqlDataReader reader = await command.ExecuteReaderAsync();
        var rows = new List<(int, string)>();
        while (await reader.ReadAsync())
        {
            rows.Add((reader.GetInt32(0), reader.GetString(1)));
        }

        return rows.ToArray();
    }
}
