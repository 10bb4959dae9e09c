/*
 * Builds the archive's folder views: the direct subfolders of one folder with per-folder entry
 * counts, the full folder tree, and lookups for sort options, user-field labels, folder names and
 * latest file revisions. GetArchivVerzeichnisAsync combines four sources: bulk per-folder counts
 * from the SQL context, a mapped query of the child folders, the archive rights service, and a
 * breadcrumb plus a separate count for the folder itself. System folders have negative ids and
 * user folders positive ids, and both the folder view and the tree keep these two groups apart.
 * The list that GetFileIndexList returns has the (sortId, fileId) shape that
 * GetlastRevisionForFiles takes, and the sortId carries the input order through to the returned
 * entries.
 */
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using ICSharpCode.SharpZipLib.Zip;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv;

/// <inheritdoc cref="IArchivService" />
internal partial class ArchivService
    : IArchivService
{
    /// <summary>
    /// Holt das ArchivVerzeichnis mit Berechnung des Eintrags-Zaehlers.
    /// </summary>
    /// <param name="bezugsart">Bezugsart</param>
    /// <param name="bezugsartAnlage"> Anlagenart</param>
    /// <param name="bezugsnummer"> Bezugsnummer</param>
    /// <param name="verzeichnisId">Archivverzeichnis ID</param>
    /// <param name="dokumentTyp">Dokumenttyp</param>
    /// <returns cref="DtoArchivVerzeichnis">Verzeichnis VerzeichnisInfo Objekt mit Anzahleintraege-Berechnung</returns>
    private async Task<DtoArchivVerzeichnis> GetArchivVerzeichnisAsync(Bezugsart? bezugsart, Anlagenart? bezugsartAnlage, string bezugsnummer, int verzeichnisId, string dokumentTyp)
    {
        _logger.LogTrace("{Method} ({bezugsart}, {bezugsartAnlage}, {bezugsnummer}, {verzeichnisId}, {dokumentTyp})", nameof(GetArchivVerzeichnisAsync), bezugsart, bezugsartAnlage, bezugsnummer, verzeichnisId, dokumentTyp);

        // Counts for all folders are loaded once, filtered by bezugsart, bezugsnummer and
        // dokumentTyp but not by bezugsartAnlage. Item1 of each tuple is matched against a folder
        // id, and Item2 is that folder's count.
        var archivVerzeichnisInhalte = (
            await this._archivServiceContextSql.GetArchivVerzeichnisInhalteAsync(bezugsart, bezugsnummer, dokumentTyp)
        ).ToList();

        var configVerzeichnise = _mapperConfigurationFactory.CreateMap<ArchivVerzeichnis, DtoArchivOrdner>();
        // Only the direct children of verzeichnisId are loaded, sorted by name and projected with
        // the mapping built just above.
        var verzeichnisse = await this._ctx.ArchivVerzeichnis
            .Where(v => v.ParentId == verzeichnisId)
            .OrderBy(v => v.Bezeichnung)
            .ProjectTo<DtoArchivOrdner>(configVerzeichnise)
            .ToListAsync();

        // Wenn Recht vorhanden, dann anzeigen
        foreach (var verzeichnis in verzeichnisse)
        {
            // Rights are fetched one folder at a time, so a folder with many children makes one
            // awaited call per child.
            var recht = await _archivRechtService.GetVerzeichnisrechtAsync(verzeichnis.Id);
            // A level below Anzeigen locks the folder, and its count is forced to 0 so the number
            // of entries in a locked folder is not shown.
            verzeichnis.Gesperrt = recht < RechtLevel.Anzeigen;
            if (verzeichnis.Gesperrt)
            {
                _logger.LogDebug("Archiv-Verzeichnis ({id}): Eintraege wurden aufgrund von Rechten auf {defaultEintraege} gesetzt.", verzeichnis.Id, 0);

                verzeichnis.AnzahlEintraege = 0;
            }
            else
            {
                (int?, int?) anzEintrag = archivVerzeichnisInhalte.FirstOrDefault(v => v.Item1 == verzeichnis.Id);
                // When no count row has this id, FirstOrDefault returns the default tuple (null,
                // null), so the folder gets 0. When several rows share the id, the first one wins.
                verzeichnis.AnzahlEintraege = anzEintrag.Item2 ?? 0;
            }
        }

        var breadcrumb = await this.GetBreadcrumbForVerzeichnisIdAsync(verzeichnisId, null);
        // The folder's own count comes from a separate header query that applies bezugsartAnlage
        // and checks no rights. The child counts above come from the SQL context instead.
        int anzahleintraege = await this.GetArchivVerzeichnisInhaltForVerzeichnisIdAsync(verzeichnisId, bezugsart, bezugsartAnlage, bezugsnummer, dokumentTyp);

        // Standard folders have negative ids sorted descending, so -1 comes before -2. User
        // folders have positive ids and keep their name order. A folder with id 0 lands in neither
        // list.
        return new DtoArchivVerzeichnis
        {
            VerzeichnisId = verzeichnisId,
            AnzahlEintraege = anzahleintraege,
            StandardOrdner = verzeichnisse.Where(v => v.Id < 0).OrderByDescending(v => v.Id),
            BenutzerOrdner = verzeichnisse.Where(v => v.Id > 0),
            Breadcrumb = breadcrumb
        };
    }

    /// <summary>
    /// Ermittelt die Eintraege-Anzahl zum angegebene Verzeichnis OHNE Parameter ArchivRechte zu beruecksichtigen.
    /// </summary>
    /// <param name="verzeichnisid">Verzeichnis-ID</param>
    /// <param name="bezugsart">Bezugsart</param>
    /// <param name="bezugsartAnlage"> Anlagenart</param>
    /// <param name="bezugsnummer"> Bezugsnummer</param>
    /// <param name="dokumentTyp">Dokumenttyp</param>
    /// <returns cref="int">Anzahl Eintraege</returns>
    private async Task<int> GetArchivVerzeichnisInhaltForVerzeichnisIdAsync(int verzeichnisid, Bezugsart? bezugsart, Anlagenart? bezugsartAnlage, string bezugsnummer, string dokumentTyp)
    {
        _logger.LogTrace("{Method} ({verzeichnisid}, {bezugsart}, {bezugsartAnlage}, {bezugsnummer})", nameof(GetArchivVerzeichnisInhaltForVerzeichnisIdAsync), verzeichnisid, bezugsart, bezugsartAnlage, bezugsnummer);

        // Id 0 returns 0 without a database query. In the tree, 0 is the parent value of the user
        // root folders.
        if (verzeichnisid == 0)
        {
            return 0;
        }

        // Only non-deleted headers that sit directly in this folder are counted. Headers in
        // subfolders do not add to the number.
        IQueryable<ArchivHeader> verzeichnisse = this._ctx.ArchivHeader
            .Where(h => h.OrdnerId == verzeichnisid)
            .Where(a => a.Geloescht == false);

        // A null or empty dokumentTyp applies no document-type filter.
        if (!string.IsNullOrEmpty(dokumentTyp))
        {
            verzeichnisse = verzeichnisse.Where(a => a.DokumentTyp == dokumentTyp);
        }

        // Without a bezugsart, bezugsnummer and bezugsartAnlage are ignored entirely.
        if (bezugsart != null)
        {
            verzeichnisse = verzeichnisse.WhereArchivHeadersBezuege(bezugsart, bezugsnummer, bezugsartAnlage);
        }

        return await verzeichnisse.CountAsync();
    }

    /// <summary>
    /// Erstellt Liste aus Object SortId und AnschriftId, SortId entspricht Reihenfolge aus Observable Archivsucherergebnisse. Grund ist das die Zuweisung eindeutig nachvollziehbar bleibt sobald Observable Archivsucherergebnisse abgearbeitet wird.
    /// </summary>
    /// <param name="archivVerzeichnisSuchergebnis"></param>
    /// <returns cref="List">Liste mit SortId, AnschriftId Objekten</returns>
    private static List<(int sortId, int fileId)> GetFileIndexList(List<ArchivHeader> archivVerzeichnisSuchergebnis)
    {
        // Flattens headers into their files, and sortId keeps counting across headers. Example:
        // header A with files 10 and 11, then header B with file 20, gives (0,10), (1,11), (2,20).
        // A header without files adds nothing.
        var _fileIndexList = new List<(int sortId, int fileId)>();
        int sortId = 0;
        foreach (ArchivHeader? archiveHeader in archivVerzeichnisSuchergebnis)
        {
            foreach (ArchivFiles archiveFile in archiveHeader.Files)
            {
                // Liste zur Identifikation der zuzuweisenden Anschrift
                (int sortId, int anschriftId) fiEntry = (sortId: sortId, fileId: archiveFile.Id);
                _fileIndexList.Add(fiEntry);
                sortId++;
            }
        }

        return _fileIndexList;
    }

    /// <summary>
    /// Find die letzte Datei-Revision.
    /// </summary>
    /// <param name="fileIds"> ArchivDatei-IDs</param>
    /// <returns cref="IEnumerable">Liste ArchivEintraege</returns>
    private async Task<IEnumerable<DtoArchivEintrag>> GetlastRevisionForFiles(List<(int, int)> fileIds)
    {
        _logger.LogTrace("{Method} ({fileIds})", nameof(GetlastRevisionForFiles), fileIds);

        var dateien = new List<DtoArchivEintrag>();
        // Only the file ids (Item2) go into the revision query. The sort numbers are matched back
        // afterwards.
        var fileIdsOnly = from a in fileIds select a.Item2;
        List<ArchivFilesRevision>? result = await GetQueryArchivFilesRevisions(fileIdsOnly).ToListAsync();
        foreach (ArchivFilesRevision archivFilesRevision in result)
        {
            // First match, weil Liste nur die Letzte Revision der File-Eintraege enthält
            if (archivFilesRevision.ArchivFileId != null)
            {
                // Finds the first tuple with this file id, and its Item1 becomes the entry's
                // Sortid. Revisions without an ArchivFileId, or whose id is not in fileIds,
                // produce no entry.
                var anschrift = (from a in fileIds where a.Item2 == archivFilesRevision.ArchivFileId.Value select a.ToTuple()).FirstOrDefault();
                if (anschrift != null)
                {
                    // Each revision becomes its own entry holding exactly one file. Link is true
                    // when the revision has a NurLinkURL.
                    var dokumentEintrag = new DtoArchivEintrag
                    {
                        LetzteAenderungAm = archivFilesRevision.ErstelltAm,
                        LetzteAenderungVon = archivFilesRevision.ErstelltVon,
                        Dateityp = archivFilesRevision.Dateiendung,
                        Sortid = anschrift.Item1
                    };
                    dokumentEintrag.Files.Add(new DtoArchivEintragFile
                    {
                        Id = archivFilesRevision.ArchivFileId.Value,
                        Revision = archivFilesRevision.Revision,
                        RevisionId = archivFilesRevision.Id,
                        Dateiname = archivFilesRevision.Dateiname,
                        Dateityp = archivFilesRevision.Dateiendung,
                        Link = !String.IsNullOrEmpty(archivFilesRevision.NurLinkURL)
                    });
                    dateien.Add(dokumentEintrag);
                }
            }
        }

        // Sorting by Sortid restores the input order whatever order the query returned. Example:
        // revisions for files 20 and 10 come back in that order, and with the indexes above they
        // are emitted as 10 (0), then 20 (2).
        return dateien.OrderBy(d => d.Sortid);
    }

    /// <summary>
    /// Liste der Sortierungsmöglichkeiten des Archiv.
    /// </summary>
    /// <returns cref="Dictionary"> Liste der Sortierungsmöglichkeiten</returns>
    private static Dictionary<ArchivSortierung, string>
        GetSortierungLookup() =>
        new()
        {
            { ArchivSortierung.AnlagezeitpunkDesc, "Anlagezeitpunk absteigend" },
            { ArchivSortierung.AnlagezeitpunkAsc, "Anlagezeitpunk aufsteigend" },
            { ArchivSortierung.BetreffDesc, "Betreff absteigend" },
            { ArchivSortierung.BetreffAsc, "Betreff aufsteigend" },
            { ArchivSortierung.DokumentenTypDesc, "DokumentenTyp absteigend" },
            { ArchivSortierung.DokumentenTypAsc, "DokumentenTyp aufsteigend" },
            { ArchivSortierung.HauptvorgangUndNrDesc, "Hauptvorgang und Nummer absteigend" },
            { ArchivSortierung.HauptvorgangUndNrAsc, "Hauptvorgang und Nummer aufsteigend" }
        };

    /// <summary> Gibt mir die Benutzerfelder zurück. </summary>
    /// <returns cref="List">Liste der Benutzerfelder</returns>
    private async Task<IDictionary<int, string>> GetBenutzerfeldBezeichnungenLookupAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(GetBenutzerfeldBezeichnungenLookupAsync));

        // General base data is loaded under GrdKeyArchiv, and only the first record's content is
        // used.
        var grunddaten = (await _grunddatenService.LoadAllgemeinAsync(new[] { GrdKeyArchiv })).ToList();

        // With no record, or an empty content, all five fields get the generic labels.
        if (string.IsNullOrEmpty(grunddaten.FirstOrDefault()?.GrdInhalt))
        {
            return new Dictionary<int, string>()
            {
                { 1, "Benutzerfeld 1" },
                { 2, "Benutzerfeld 2" },
                { 3, "Benutzerfeld 3" },
                { 4, "Benutzerfeld 4" },
                { 5, "Benutzerfeld 5" }
            };
        }

        var contentAsString = grunddaten.First().GrdInhalt;

        var result = new Dictionary<int, string>();

        // Fields 1 through 5 are looked up. A field without a matching tag falls back to its
        // generic label.
        for (var i = 1; i < 6; i++)
        {
            var labelKey = $"lblBenutzerfeld{i}";

            // The match includes the tags themselves, and the Replace calls strip them off.
            // Example: "<lblBenutzerfeld2>Kostenstelle</lblBenutzerfeld2>" yields "Kostenstelle"
            // for key 2. The greedy (.*) does not cross line breaks.
            var regexStr = $"<{labelKey}>(.*)<\\/{labelKey}>";
            var match = Regex.Match(contentAsString, regexStr, RegexOptions.IgnoreCase);
            result.Add(i, !match.Success ? $"Benutzerfeld {i}" : match.Value.Replace("<" + labelKey + ">", "").Replace("</" + labelKey + ">", ""));
        }

        return result;
    }

    /// <summary>
    /// Maps every folder id to its name, system and user folders alike, with no rights check.
    /// </summary>
    private async Task<IDictionary<int, string>> GetArchivVerzeichnisse() =>
       await this._ctx.ArchivVerzeichnis
           .ToDictionaryAsync(
               v => v.Id,
               v => v.Bezeichnung
           );

    /// <summary>
    /// Die Archivverzeichnisbaum.
    /// </summary>
    /// <returns cref="IEnumerable<DtoArchivVerzeichnisInfo>"></returns>
    public async Task<IEnumerable<DtoArchivVerzeichnisInfo>> LoadVerzeichnisbaumAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadVerzeichnisbaumAsync));

        // The rights check runs before any folder query.
        await this._rechtService.EnsureZugriffAsync(Recht.ArchivOrdnerDatei, RechtLevel.Anzeigen);

        List<DtoArchivVerzeichnisInfo> baum = new();

        // System folders stay flat, sorted by id descending, and are placed at the start of the
        // result.
        List<DtoArchivVerzeichnisInfo> systemVerzeichnisse = await this._ctx.ArchivVerzeichnis
            .Where(v => v.Id < 0)
            .OrderByDescending(v => v.Id)
            .Select(v => new DtoArchivVerzeichnisInfo { Id = v.Id, Parent = v.ParentId, Bezeichnung = v.Bezeichnung })
            .ToListAsync();

        baum.AddRange(systemVerzeichnisse);

        // User folders are loaded flat in name order, and the hierarchy is then built in memory.
        List<DtoArchivVerzeichnisInfo> benutzerVerzeichnisse = await this._ctx.ArchivVerzeichnis
            .Where(v => v.Id > 0)
            .OrderBy(v => v.Bezeichnung)
            .Select(v => new DtoArchivVerzeichnisInfo
            {
                Id = v.Id,
                Parent = v.ParentId,
                Bezeichnung = v.Bezeichnung
            })
            .ToListAsync();

        // Only folders whose parent is 0 become roots. A user folder whose parent chain never
        // reaches 0 is not in the result. Roots and children keep name order because Where
        // preserves the list order.
        foreach (DtoArchivVerzeichnisInfo verzeichnis in benutzerVerzeichnisse.Where(v => v.Parent == 0))
        {
            this.AddChildren(verzeichnis, benutzerVerzeichnisse);

            baum.Add(verzeichnis);
        }

        return baum;
    }

    /// <summary>
    /// Fügt die Unterverzeichnisse an.
    /// </summary>
    /// <param name="verzeichnis">Das zu bearbeitende Knoten der Baum.</param>
    /// <param name="verzeichnisse">Die Liste der  Benutzerverzeichnisse.</param>
    private void AddChildren(DtoArchivVerzeichnisInfo verzeichnis,
        List<DtoArchivVerzeichnisInfo> verzeichnisse)
    {
        _logger.LogTrace("{Method} ({verzeichnis}, {verzeichnisse})", nameof(AddChildren), verzeichnis.Bezeichnung, nameof(verzeichnisse));

        // Each call scans the whole list for children and recurses into each child before
        // attaching it, so the tree is built depth-first.
        foreach (DtoArchivVerzeichnisInfo child in verzeichnisse.Where(v => v.Parent == verzeichnis.Id))
        {
            this.AddChildren(child, verzeichnisse);

            // The list is created only when a child exists, so leaf folders keep Children as null.
            verzeichnis.Children ??= new List<DtoArchivVerzeichnisInfo>();
            verzeichnis.Children.Add(child);
        }
    }

    private static readonly ImageFormat MissingImageFormat = ImageFormat.Png;
}
