/*
 * Checks the archive services against one seeded archive entry: lookup by reference, counting,
 * latest revision and the reference lookup used for new entries, plus the checks the upload makes
 * before saving. HostMitEintragAsync builds a fresh host with a customer, a project, one archive,
 * one folder, a live header whose one file has two revisions and a further reference, and a
 * deleted header on the same project. Each test disposes the host it gets back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Services.Archiv.BezugSuche.Contracts;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Alvedor.Api.Service.Stammdaten.Tests;

/// <summary>
/// Archiv: ein Eintrag, wie der Upload ihn anlegt (Header, Datei, Revisionen, weiterer Bezug). Die Datei selbst legt der Upload in der
/// Blob-Tabelle der Archivdatenbank ab (eigene SQL-Server-Verbindung, hier nicht vorhanden); geprüft werden Suche nach Bezug,
/// letzte Revision, Zählung und die Regeln des Uploads vor dem Speichern.
/// </summary>
public sealed class ArchivTests
{
    /// <summary>
    /// Returns the seeded host; the caller owns it and must dispose it.
    /// </summary>
    private static async Task<StammdatenTestHost> HostMitEintragAsync()
    {
        var host = new StammdatenTestHost();
        await host.SeedAsync(ctx =>
        {
            ctx.AdrAdressen.Add(new AdrAdressen { AdrNrGes = "KUNDE1", Name = "Kunde" });
            ctx.Projekt.Add(new Projekt { ProjNr = "P-1", ProjBezeichnung = "Neubau", ProjAdr = "KUNDE1" });
            ctx.Archive.Add(new Archive { Id = 1, Name = "Archiv", Pfad = "SQL:|localhost|ALV_Archiv||u|p", Attribut = 0 });
            ctx.ArchivVerzeichnis.Add(new ArchivVerzeichnis { Id = 5, ParentId = 0, Bezeichnung = "Verträge" });
            ctx.ArchivHeader.Add(new ArchivHeader
            {
                Id = 10, Betreff = "Wartungsvertrag", DokumentTyp = "Vertrag", OrdnerId = 5, StrukturFix = 0, ErstelltAm = DateTime.Today, ErstelltVon = "ADMIN",
                HVorgangsArt = Bezugsart.Projekt, HVorgangsNr = "P-1", HAdrNrGes1 = "KUNDE1",
                HVorgangsArtWartung = Anlagenart.Keine, HBezugsArtWartung1 = Anlagenart.Keine, HBezugsArtWartung2 = Anlagenart.Keine,
                Files = [new ArchivFiles { Id = 20, Revisions = [Revision(30, 0), Revision(31, 1)] }],
                Relations = [new ArchivRelations { BezugsArt = Bezugsart.Wartungsanlage, BezugsNr = "A-7", BezugsArtWartung = Anlagenart.Anlage }]
            });
            // gelöschte Einträge zählen nicht
            ctx.ArchivHeader.Add(new ArchivHeader { Id = 11, Betreff = "alt", OrdnerId = 5, Geloescht = true, HVorgangsArt = Bezugsart.Projekt, HVorgangsNr = "P-1" });
        });
        return host;
    }

    /// <summary>
    /// Builds a revision of archive 1 whose creation date is today plus the revision number, so
    /// revision 1 has both the higher number and the later date.
    /// </summary>
    private static ArchivFilesRevision Revision(int id, int revision) => new()
    {
        Id = id, ArchivId = 1, Revision = revision, Dateiname = "vertrag.pdf", Dateiendung = "pdf", ErstelltAm = DateTime.Today.AddDays(revision), ErstelltVon = "ADMIN", IsUploaded = true
    };

    [Fact]
    public async Task EintragWirdUeberSeinenBezugMitDerLetztenRevisionGefunden()
    {
        using var host = await HostMitEintragAsync();

        var dateien = (await host.RunAsync<IArchivService, IEnumerable<DtoArchivEintrag>>("ADMIN",
            s => s.LoadDateienByVerzeichnisIdAsync(Bezugsart.Projekt, null, "P-1", null, 0, 0, 10))).ToList();
        // The deleted header 11 also points at P-1, so a single result shows that deleted entries
        // are left out; the file is reported with revision id 31, the later of 30 and 31.
        var eintrag = Assert.Single(dateien);
        Assert.Equal((10, "Wartungsvertrag", 31, 1), (eintrag.HeaderId, eintrag.Betreff, eintrag.Files.Single().RevisionId, eintrag.Files.Single().Revision));

        // Haupt- und weitere Bezüge zählen, gelöschte Einträge nicht
        Assert.Equal(1, await host.RunAsync<IArchivService, int>("ADMIN", s => s.CountHeaderAsync(Bezugsart.Projekt, "P-1")));
        // A-7 appears only among the further references of header 10, not as its main reference,
        // and it is still counted.
        Assert.Equal(1, await host.RunAsync<IArchivService, int>("ADMIN", s => s.CountHeaderAsync(Bezugsart.Wartungsanlage, "A-7")));
        Assert.Equal(0, await host.RunAsync<IArchivService, int>("ADMIN", s => s.CountHeaderAsync(Bezugsart.Projekt, "P-2")));

        // File 20 has revisions 30 and 31; only 31, revision 1, comes back.
        var letzte = await host.RunAsync<IArchivService, IEnumerable<DtoArchivEintragFile>>("ADMIN", s => s.LoadLetzteRevisionArchivEintragFilesForIdsAsync([20]));
        Assert.Equal([31], letzte.Select(f => f.RevisionId));

        // Der Bezug zum Projekt liefert die Zuordnung für einen neuen Eintrag
        var bezug = await host.RunAsync<IBezugSucheLocatorService, DtoArchivBezug>("ADMIN", s => s.GetBezugAsync(Bezugsart.Projekt, "P-1"));
        // The project's customer KUNDE1 becomes the first main address of the reference.
        Assert.Equal((Hauptbezugsart.Projekt, "P-1", "KUNDE1"), (bezug.HauptVorgangArt, bezug.HauptVorgangNummer, bezug.Hauptadresse1));
    }

    [Fact]
    public async Task UploadMitUnbekannterAdresseWirdVorDemSpeichernAbgelehnt()
    {
        using var host = await HostMitEintragAsync();
        using var datei = new MemoryStream([1, 2, 3]);

        // The address GIBTESNICHT is not seeded, and the upload is expected to fail with an
        // invalid-operation error.
        await Assert.ThrowsAsync<AlvedorInvalidOperationException>(() => host.RunAsync<IArchivUploadService, DtoAddArchivEintragResult>("ADMIN", s => s.AddEintragAsync(
            "neu.pdf", datei, Hauptbezugsart.Projekt, "P-1", null, null, null, null, "GIBTESNICHT", null, null, 5, "Neu", null, "Vertrag",
            null, null, null, null, null, [], [], [], [])));

        // Still only the two seeded headers, so the failed upload left no header behind.
        Assert.Equal(2, await host.QueryAsync(ctx => ctx.ArchivHeader.CountAsync()));
        // Attaching a file to header 99, which does not exist, fails with a data error instead.
        await Assert.ThrowsAsync<AlvedorDataException>(() => host.RunAsync<IArchivUploadService, DtoAddArchivEintragResult>("ADMIN", s => s.AttachFileAsync(99, "x.pdf", datei)));
    }
}
