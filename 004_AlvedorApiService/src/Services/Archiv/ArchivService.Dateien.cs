/*
 * Handles the file side of the archive: access checks for a revision, reading a revision's content
 * into memory (unzipped where needed), details of one entry, the latest revision per file for list
 * views, email metadata of archived messages, and a search of processes that documents can be
 * linked to. LoadDateiAsync and LoadDateiEmailMetaDatenAsync both first resolve the revision to
 * its file and check access, then go through LoadStreamFileAsync. The content there is copied into
 * a MemoryStream before the temporary unzip folder is deleted. The members it uses, such as _ctx,
 * _revisionService, _archivUnzipHelper and AnzahlSuchergebnisse, belong to the same partial class.
 */
using System.Text;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv;

/// <summary>
/// Dateien, Details und Vorgangssuche des Archivs.
/// </summary>
internal partial class ArchivService
{
    public async Task EnsureArchiveFileExistsAndEnsureAccessAsync(int revisionId)
    {
        _logger.LogTrace("{Method} ({revisionId})", nameof(EnsureArchiveFileExistsAndEnsureAccessAsync), revisionId);

        // ArchivFileId is nullable, so both an unknown revision id and a revision without a file
        // give null here and raise the not-found error.
        var archivFileId = await _ctx.ArchivFilesRevision.Where(r => r.Id == revisionId).Select(r => r.ArchivFileId).FirstOrDefaultAsync()
                           ?? throw new AlvedorDataException(string.Format(ArchivTextConstants.DateiNichtGefunden, revisionId));

        // Access is checked on the file, not the revision, so every revision of a file shares the
        // same access decision.
        await _archivRechtService.EnsureAccessAsync(archivFileId);
    }

    /// <summary>
    /// Builds a new dictionary on each call that maps every Bezugsart to the German label shown to
    /// users; callers may change their copy.
    /// </summary>
    public IDictionary<Bezugsart, string> GetBezugsartenLookup() =>
        new Dictionary<Bezugsart, string>
        {
            { Bezugsart.Regie, "Regie" },
            { Bezugsart.Projekt, "Projekt" },
            { Bezugsart.Wartungsanlage, "Wartungsanlage" },
            { Bezugsart.Wartungsauftrag, "Wartungsauftrag" },
            { Bezugsart.Adresse, "Adresse" },
            { Bezugsart.Aktivitaet, "Aktivität" },
            { Bezugsart.Geraet, "Gerät" },
            { Bezugsart.Artikel, "Artikel" },
            { Bezugsart.Personal, "Personal" },
            { Bezugsart.Angebot, "Angebot" },
            { Bezugsart.Rechnung, "Rechnung" },
            { Bezugsart.Lieferschein, "Lieferschein" },
            { Bezugsart.Eingangsrechnung, "Eingangsrechnung" },
            { Bezugsart.Montageauftrag, "Montageauftrag" },
            { Bezugsart.Bestellung, "Bestellung" },
            { Bezugsart.Wartungsvertrag, "Wartungsvertrag" },
            { Bezugsart.Kassenbeleg, "Kassenbeleg" },
            { Bezugsart.Preisspiegel, "Preisspiegel" },
            { Bezugsart.Arbeitszeitberichte, "Arbeitszeitberichte" }
        };

    /// <summary>
    /// Returns the "broken image" placeholder, marked by BrokenDummyImage so clients can tell it
    /// apart from a real file.
    /// </summary>
    public DtoImage GetDummyImage() => new()
    {
        Bild = _missingImageService.GetMemoryStreamBrokenImage(MissingImageFilename, MissingImageFormat),
        ContentType = ContentTypePng,
        BrokenDummyImage = true
    };

    public DtoImage GetJpgImageFromMemoryStream(MemoryStream stream)
    {
        // Rewinds the stream so the consumer reads from the start; the content type is always
        // JPEG, whatever the bytes are.
        stream.Position = 0;
        return new DtoImage { Bild = stream, ContentType = ContentTypeJpg };
    }

    public async Task<DtoImage> LoadDateiAsync(int revisionId)
    {
        _logger.LogTrace("{Method} ({revisionId})", nameof(LoadDateiAsync), revisionId);

        await EnsureArchiveFileExistsAndEnsureAccessAsync(revisionId);
        // Access is checked before loading, so a denied user gets an exception rather than the
        // placeholder; the placeholder is only for an archive or file that cannot be read.
        return await LoadStreamFileAsync(revisionId) ?? GetDummyImage();
    }

    /// <summary>
    /// Details eines Archiveintrags mit den Revisionen einer seiner Dateien.
    /// </summary>
    /// <param name="headerid">Id der Archivdatei (ArchivFiles), deren Revisionen geliefert werden.</param>
    /// <param name="archivHeaderid">Id des Archiveintrags (ArchivHeader).</param>
    public async Task<DtoArchivEintragDetails> LoadEintragDetailsAsync(int headerid, int archivHeaderid)
    {
        _logger.LogTrace("{Method} ({headerid}, {archivHeaderid})", nameof(LoadEintragDetailsAsync), headerid, archivHeaderid);

        // The access check uses the entry id and runs before any data is loaded.
        if (!await _archivRechtService.CheckFileValideAsync(archivHeaderid))
        {
            throw new AlvedorZugriffVerweigertException(Zugriff.Verzeichnis);
        }

        // Deleted entries count as not found. Relations and all files with their revisions are
        // loaded in one query, because both are read in memory below.
        var header = await _ctx.ArchivHeader
                         .Include(h => h.Relations)
                         .Include(h => h.Files).ThenInclude(f => f.Revisions)
                         .FirstOrDefaultAsync(h => h.Id == archivHeaderid && !h.Geloescht)
                     ?? throw new AlvedorDataException($"Der Archiv-Eintrag \"{archivHeaderid}\" wurde nicht gefunden.");
        // The file id must belong to this entry, so a caller cannot read revisions of another
        // entry's file through an entry it may see.
        var datei = header.Files.FirstOrDefault(f => f.Id == headerid)
                    ?? throw new AlvedorDataException($"Die Datei \"{headerid}\" gehört nicht zum Archiv-Eintrag \"{archivHeaderid}\".");

        return new DtoArchivEintragDetails
        {
            HeaderId = header.Id,
            Betreff = header.Betreff,
            Bemerkung = header.Bemerkung,
            DokumentTyp = header.DokumentTyp,
            OrdnerId = header.OrdnerId,
            HVorgangsArt = header.HVorgangsArt,
            HVorgangsNr = header.HVorgangsNr,
            HVorgangsArtWartung = header.HVorgangsArtWartung,
            HBezugsArt1 = header.HBezugsArt1,
            HBezugsNr1 = header.HBezugsNr1,
            HBezugsArt2 = header.HBezugsArt2,
            HBezugsNr2 = header.HBezugsNr2,
            HAdrNrGes1 = header.HAdrNrGes1,
            HAdrNrGes2 = header.HAdrNrGes2,
            HAdrNrGes3 = header.HAdrNrGes3,
            Benutzerfeld1 = header.Benutzerfeld1,
            Benutzerfeld2 = header.Benutzerfeld2,
            Benutzerfeld3 = header.Benutzerfeld3,
            Benutzerfeld4 = header.Benutzerfeld4,
            Benutzerfeld5 = header.Benutzerfeld5,
            ErstelltVon = header.ErstelltVon,
            ErstelltAm = header.ErstelltAm,
            GeaendertVon = header.GeaendertVon,
            GeaendertAm = header.GeaendertAm,
            Revisionen = datei.Revisions.OrderByDescending(r => r.Revision).Select(ToEintragFile).ToList(),
            WeitereBezuege = header.Relations.Select(r => new DtoArchivRelation
            {
                BezugsArt = r.BezugsArt,
                BezugsNr = r.BezugsNr,
                BezugsBemerkung = r.BezugsBemerkung,
                BezugsArtWartung = r.BezugsArtWartung
            }).ToList()
        };
    }

    public async Task<IEnumerable<DtoArchivEintragFile>> LoadLetzteRevisionArchivEintragFilesForIdsAsync(IEnumerable<int> fileIds)
    {
        _logger.LogTrace("{Method} ({fileIds})", nameof(LoadLetzteRevisionArchivEintragFilesForIdsAsync), fileIds);

        // The revisions are loaded first and converted in memory, because ToEintragFile is a C#
        // method that the query cannot translate.
        return (await GetQueryArchivFilesRevisions(fileIds).ToListAsync()).Select(ToEintragFile).ToList();
    }

    /// <summary>
    /// Sucht Vorgänge, denen Dokumente zugeordnet werden können: Projekte, Regieaufträge und die Vorgänge, Verträge und Anlagen des Wartungswesens.
    /// </summary>
    public async Task<IEnumerable<DtoSearchResultArchivVorgang>> SearchVorgaengeAsync(string searchTerm)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchVorgaengeAsync), searchTerm);

        if (string.IsNullOrWhiteSpace(searchTerm))
        {
            // A blank term returns no processes instead of matching everything through
            // Contains("").
            return [];
        }

        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            // Each entity type gets a fixed Vorgangsart and its own number and title columns, so
            // results from different tables share one DTO shape. The same mapper is passed to
            // _archivWartungService for its queries.
            cfg.CreateMap<Projekt, DtoSearchResultArchivVorgang>()
                .ForMember(d => d.Vorgangsart, o => o.MapFrom(_ => Bezugsart.Projekt)).ForMember(d => d.Vorgangsnummer, o => o.MapFrom(p => p.ProjNr)).ForMember(d => d.Betreff, o => o.MapFrom(p => p.ProjBezeichnung));
            cfg.CreateMap<RegieBase, DtoSearchResultArchivVorgang>()
                .ForMember(d => d.Vorgangsart, o => o.MapFrom(_ => Bezugsart.Regie)).ForMember(d => d.Vorgangsnummer, o => o.MapFrom(r => r.ProjNr)).ForMember(d => d.Betreff, o => o.MapFrom(r => r.ProjBezeichnung));
            cfg.CreateMap<RegieWartung, DtoSearchResultArchivVorgang>()
                .ForMember(d => d.Vorgangsart, o => o.MapFrom(_ => Bezugsart.Wartungsauftrag)).ForMember(d => d.Vorgangsnummer, o => o.MapFrom(r => r.ProjNr)).ForMember(d => d.Betreff, o => o.MapFrom(r => r.ProjBezeichnung));
            cfg.CreateMap<WartAuftraege, DtoSearchResultArchivVorgang>()
                .ForMember(d => d.Vorgangsart, o => o.MapFrom(_ => Bezugsart.Wartungsauftrag)).ForMember(d => d.Vorgangsnummer, o => o.MapFrom(a => a.AuftragsNr)).ForMember(d => d.Betreff, o => o.MapFrom(a => a.Betreff));
            cfg.CreateMap<WartVertraege, DtoSearchResultArchivVorgang>()
                .ForMember(d => d.Vorgangsart, o => o.MapFrom(_ => Bezugsart.Wartungsvertrag)).ForMember(d => d.Vorgangsnummer, o => o.MapFrom(v => v.Nummer)).ForMember(d => d.Betreff, o => o.MapFrom(v => v.Bezeichnung));
            cfg.CreateMap<WartungVertraege, DtoSearchResultArchivVorgang>()
                .ForMember(d => d.Vorgangsart, o => o.MapFrom(_ => Bezugsart.Wartungsvertrag)).ForMember(d => d.Vorgangsnummer, o => o.MapFrom(v => v.VertragsNr)).ForMember(d => d.Betreff, o => o.MapFrom(v => v.Bezeichnung));
            cfg.CreateMap<WartAnlagen, DtoSearchResultArchivVorgang>()
                .ForMember(d => d.Vorgangsart, o => o.MapFrom(_ => Bezugsart.Wartungsanlage)).ForMember(d => d.Vorgangsnummer, o => o.MapFrom(a => a.AnlagenNr)).ForMember(d => d.Betreff, o => o.MapFrom(a => a.Bezeichnung));
            cfg.CreateMap<WartungAnlage, DtoSearchResultArchivVorgang>()
                .ForMember(d => d.Vorgangsart, o => o.MapFrom(_ => Bezugsart.Wartungsanlage)).ForMember(d => d.Vorgangsnummer, o => o.MapFrom(a => a.AnlagenNr)).ForMember(d => d.Betreff, o => o.MapFrom(a => a.Bezeichnung));
            cfg.CreateMap<WartungGruppenanlage, DtoSearchResultArchivVorgang>()
                .ForMember(d => d.Vorgangsart, o => o.MapFrom(_ => Bezugsart.Wartungsanlage)).ForMember(d => d.Vorgangsnummer, o => o.MapFrom(a => a.AnlagenNr)).ForMember(d => d.Betreff, o => o.MapFrom(a => a.Bezeichnung));
            cfg.CreateMap<WartungRahmenanlage, DtoSearchResultArchivVorgang>()
                .ForMember(d => d.Vorgangsart, o => o.MapFrom(_ => Bezugsart.Wartungsanlage)).ForMember(d => d.Vorgangsnummer, o => o.MapFrom(a => a.AnlagenNr)).ForMember(d => d.Betreff, o => o.MapFrom(a => a.Bezeichnung));
        });

        var result = new List<DtoSearchResultArchivVorgang>();
        // Each source is capped by AnzahlSuchergebnisse on its own, and the lists are appended in
        // this order: projects, Regie, maintenance processes, contracts, systems. The numbers are
        // ordered descending as strings within each source.
        result.AddRange(await _ctx.Projekt.Where(p => p.ProjNr.Contains(searchTerm)).OrderByDescending(p => p.ProjNr).Take(AnzahlSuchergebnisse).ProjectTo<DtoSearchResultArchivVorgang>(mapper).ToListAsync());
        // RegieWartung rows are left out of this RegieBase query, so they do not also appear as
        // Regie.
        result.AddRange(await _ctx.Set<RegieBase>().Where(r => !(r is RegieWartung) && r.ProjNr.Contains(searchTerm)).OrderByDescending(r => r.ProjNr).Take(AnzahlSuchergebnisse).ProjectTo<DtoSearchResultArchivVorgang>(mapper).ToListAsync());
        result.AddRange(await _archivWartungService.SearchWartungVorgaengeAsync(searchTerm, mapper));
        result.AddRange(await _archivWartungService.SearchWartungVertraegeAsync(searchTerm, mapper));
        result.AddRange(await _archivWartungService.SearchWartungAnlagenAsync(searchTerm, mapper));

        return result;
    }

    public async Task<DtoArchivDateiEmailMetaDaten> LoadDateiEmailMetaDatenAsync(int revisionId)
    {
        _logger.LogTrace("{Method} ({revisionId})", nameof(LoadDateiEmailMetaDatenAsync), revisionId);

        await EnsureArchiveFileExistsAndEnsureAccessAsync(revisionId);
        var datei = await LoadStreamFileAsync(revisionId);
        // A file that cannot be loaded gives empty metadata rather than an error, after access was
        // checked above.
        if (datei?.Bild is null)
        {
            return new DtoArchivDateiEmailMetaDaten();
        }

        // The stream is disposed when the method ends, after MsgReader has read it.
        await using var stream = datei.Bild;
        // Outlook .msg files are read with MsgReader's Outlook storage reader; any other content
        // type is parsed as a MIME message.
        if (string.Equals(datei.ContentType, "application/vnd.ms-outlook", StringComparison.OrdinalIgnoreCase))
        {
            using var msg = new MsgReader.Outlook.Storage.Message(stream, FileAccess.Read);
            return new DtoArchivDateiEmailMetaDaten
            {
                An = msg.GetEmailRecipients(MsgReader.Outlook.RecipientType.To, false, false),
                Von = msg.GetEmailSender(false, false),
                Betreff = msg.Subject,
                Text = msg.BodyText,
                Versanddatum = msg.SentOn?.DateTime
            };
        }

        var eml = MsgReader.Mime.Message.Load(stream);
        return new DtoArchivDateiEmailMetaDaten
        {
            An = eml.Headers?.To is null ? null : string.Concat(eml.Headers.To.Select(t => t.Address + ";")),
            Von = eml.Headers?.From?.MailAddress?.Address,
            Betreff = eml.Headers?.Subject,
            Text = eml.TextBody?.GetBodyAsText(),
            Versanddatum = eml.Headers?.DateSent.DateTime
        };
    }

    /// <summary>
    /// Einträge der Archivliste: je Datei der Header und die letzte Revision, in der Reihenfolge der Header.
    /// </summary>
    private async Task<IEnumerable<DtoArchivEintrag>> LoadArchivEintraegeAsync(List<ArchivHeader> headers)
    {
        // Takes the latest revision per file of the given headers and fills in each entry's header
        // data. The order of the entries comes from GetlastRevisionForFiles.
        _logger.LogTrace("{Method} ({headers})", nameof(LoadArchivEintraegeAsync), headers.Select(h => h.Id));

        var eintraege = (await GetlastRevisionForFiles(GetFileIndexList(headers))).ToList();
        // Maps each file id to its header; ToDictionary throws if one file id appears under two
        // headers in the list.
        var headerJeDatei = headers.SelectMany(h => h.Files.Select(f => (f.Id, Header: h))).ToDictionary(d => d.Id, d => d.Header);
        foreach (var eintrag in eintraege)
        {
            // Each entry is matched through its first file, so an entry with no files throws here.
            var header = headerJeDatei[eintrag.Files.First().Id];
            eintrag.HeaderId = header.Id;
            eintrag.Betreff = header.Betreff;
            eintrag.DokumentTyp = header.DokumentTyp;
        }

        return eintraege;
    }

    /// <summary>Je Archivdatei ihre letzte Revision.</summary>
    private IQueryable<ArchivFilesRevision> GetQueryArchivFilesRevisions(IEnumerable<int> fileIds)
    {
        // Materializes the ids once, so the query gets a fixed list and the caller's enumerable is
        // enumerated only one time.
        var ids = fileIds.ToList();
        // Keeps a revision only if no revision of the same file has a higher number. For example,
        // a file with revisions 1, 2 and 3 yields only 3; two rows with the same highest number
        // are both kept.
        return _ctx.ArchivFilesRevision
            .Where(r => r.ArchivFileId != null && ids.Contains(r.ArchivFileId.Value))
            .Where(r => !_ctx.ArchivFilesRevision.Any(n => n.ArchivFileId == r.ArchivFileId && n.Revision > r.Revision));
    }

    /// <summary>
    /// Die Datei einer Revision aus dem Archiv (bei gezippten Dateien entpackt); null, wenn das Archiv oder die Datei nicht verfügbar ist.
    /// </summary>
    private async Task<DtoImage> LoadStreamFileAsync(int revisionId)
    {
        var revision = await _revisionService.GetArchivFilesRevisionAsync(revisionId);
        if (revision is null || !_revisionService.CheckArchiv(revision))
        {
            // Also null when CheckArchiv rejects the revision; callers then show the placeholder
            // or empty metadata.
            return null;
        }

        var bytes = await _revisionService.GetByteArrayForArchivFilesRevisionAsync(revision, false);
        if (bytes is null)
        {
            return null;
        }

        // Unzipping may write to a temporary folder; its paths are returned so that they can be
        // deleted afterwards.
        var (stream, targetPaths) = await _archivUnzipHelper.CreateUnzipFolderThenGetStreamAndTargetPathsForAchivFilesRevisionAsync(revision, bytes);
        try
        {
            // Copies the content into memory so the result outlives the stream and the temporary
            // folder deleted in finally.
            var inhalt = new MemoryStream();
            await stream.CopyToAsync(inhalt);
            inhalt.Position = 0;
            return new DtoImage
            {
                Bild = inhalt,
                ContentType = _contentTypeProvider.TryGetContentType(revision.Dateiname ?? string.Empty, out var contentType) ? contentType : "application/octet-stream"
            };
        }
        finally
        {
            // Runs on success and on error, so no temporary unzip folder remains after the call.
            await stream.DisposeAsync();
            _archivUnzipHelper.DeleteUnzipFolder(targetPaths);
        }
    }

    /// <summary>
    /// A revision with no file id gets file Id 0; Link is true for revisions that only hold a URL.
    /// </summary>
    private static DtoArchivEintragFile ToEintragFile(ArchivFilesRevision r) => new()
    {
        Id = r.ArchivFileId ?? 0,
        Revision = r.Revision,
        RevisionId = r.Id,
        Dateiname = r.Dateiname,
        Dateityp = r.Dateiendung,
        Link = !string.IsNullOrEmpty(r.NurLinkURL)
    };
}
