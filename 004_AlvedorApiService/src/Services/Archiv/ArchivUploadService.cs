/*
 * Stores uploaded documents in the archive. Metadata goes through the Entity Framework context.
 * File bytes are inserted into an ArchivDateiBlob table over a separate SqlConnection, whose
 * connection string is built from the active archive's Pfad, together with an MD5 checksum. Every
 * upload follows the same order: check the global and folder rights, load the active archive id,
 * open a serializable transaction, save the header, file and revision rows so their ids exist,
 * insert the blob keyed by the revision id, and commit only if the blob insert succeeded.
 * AddRevisionAsync either appends a revision or reuses AddEintragAsync to create a new header.
 * DeleteEintragAsync either flags the header as deleted or removes blobs and rows outright.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv
{
    /// <summary>
    /// AddEintragAsync, AttachFileAsync and AddRevisionAsync require write rights on both the
    /// archive and the target folder before they write anything. DeleteEintragAsync checks delete
    /// rights only in its soft-delete branch.
    /// </summary>
    internal class ArchivUploadService : IArchivUploadService
    {
        private readonly ILogger<ArchivUploadService> _logger;
        /// <summary>
        /// Entity Framework context for all metadata. It also opens the serializable transactions
        /// that wrap each upload.
        /// </summary>
        private readonly IAlvedorContext _ctx;
        private readonly IArchivRechtService _archivRechtService;
        private readonly IRechtService _rechtService;
        /// <summary>
        /// Its Anmeldekuerzel is stamped as ErstelltVon or GeaendertVon on every new or changed
        /// row. DeleteEintragAsync also compares it with the header's creator.
        /// </summary>
        private readonly IBenutzerContext _benutzerContext;
        /// <summary>
        /// Supplies the license info of the active archive, whose Id and Pfad address the blob row
        /// and database, and the EAN code mixed into the checksum.
        /// </summary>
        private readonly IArchivServiceContextSql _archivServiceContextSql;
        /// <summary>
        /// Turns an archive Pfad into the connection string of the database that holds the
        /// ArchivDateiBlob table.
        /// </summary>
        private readonly IDbConnectionStringHelper _dbConnectionStringHelper;
        
        public ArchivUploadService(
            ILogger<ArchivUploadService> logger,
            IAlvedorContext ctx,
            IArchivRechtService archivRechtService,
            IRechtService rechtService,
            IBenutzerContext benutzerContext,
            IArchivServiceContextSql archivServiceContextSql,
            IDbConnectionStringHelper dbConnectionStringHelper)
        {
            _logger = logger;
            _ctx = ctx;
            _archivRechtService = archivRechtService;
            _rechtService = rechtService;
            _benutzerContext = benutzerContext;
            _archivServiceContextSql = archivServiceContextSql;
            _dbConnectionStringHelper = dbConnectionStringHelper;
        }

        /// <summary>
        /// Fügt einen Dokumenten-Eintrag zum Archiv hinzu.
        /// </summary>
        /// <param name="fileName">Der Dateiname ohne Pfad</param>
        /// <param name="file">Der Stream der Datei</param>
        /// <param name="hauptVorgangArt">Die Vorgangs-Art des Vorgangs, dem das Dokument zugeordnet werden soll.</param>
        /// <param name="hauptVorgangNummer">Die Nummer des Vorgangs, dem das Dokument zugeordnet werden soll.</param>
        /// <param name="hauptBezug1Art">Die Art des zusätzlichen Bezug 1, dem das Dokument zugeordnet werden soll.</param>
        /// <param name="hauptBezug1Nummer">Die Nummer des zusätzlichen Bezug 1, dem das Dokument zugeordnet werden soll.</param>
        /// <param name="hauptBezug2Art">Die Art des zusätzlichen Bezug 2, dem das Dokument zugeordnet werden soll.</param>
        /// <param name="hauptBezug2Nummer">Die Nummer des zusätzlichen Bezug 2, dem das Dokument zugeordnet werden soll.</param>
        /// <param name="hauptadresse1">Das Adress-Kürzel 1, das zugeordnet werden soll.</param>
        /// <param name="hauptadresse2">Das Adress-Kürzel 2, das zugeordnet werden soll.</param>
        /// <param name="hauptadresse3">Das Adress-Kürzel 3, das zugeordnet werden soll.</param>
        /// <param name="ordnerId">Die ID des Verzeichnisses, in dem der neue Vorgang angelegt werden soll.</param>
        /// <param name="betreff">Der Betreff-Text, der für den Vorgang mit gespeichert werden soll.</param>
        /// <param name="bemerkung">Der Notiz-Text, der für den Vorgang mit gespeichert werden soll.</param>
        /// <param name="dokumententyp">Die Art des Dokumentes, die zugeordnet werden soll.</param>
        /// <param name="benutzerfeld1">Text aus Benutzerfeld 1, welches in den Vorgang gespeichert werden soll.</param>
        /// <param name="benutzerfeld2">Text aus Benutzerfeld 2, welches in den Vorgang gespeichert werden soll.</param>
        /// <param name="benutzerfeld3">Text aus Benutzerfeld 3, welches in den Vorgang gespeichert werden soll.</param>
        /// <param name="benutzerfeld4">Text aus Benutzerfeld 4, welches in den Vorgang gespeichert werden soll.</param>
        /// <param name="benutzerfeld5">Text aus Benutzerfeld 5, welches in den Vorgang gespeichert werden soll.</param>
        /// <param name="freieBezugArten">Die Bezugsarten der freien Bezüge, die zugeordnet werden sollen.</param>
        /// <param name="freieBezugNummern">Die Nummern der freien Bezüge, die zugeordnet werden sollen.</param>
        /// <param name="freieBemerkungen">Die Bemerkungen der freien Bezüge, die zugeordnet werden sollen.</param>
        /// <param name="freieBezugArtWartung">Die Anlagenarten der freien Bezüge, die zugeordnet werden sollen.</param>
        public async Task<DtoAddArchivEintragResult> AddEintragAsync(
            string fileName,
            Stream file,
            Hauptbezugsart? hauptVorgangArt,
            string hauptVorgangNummer,
            Bezugsart? hauptBezug1Art,
            string hauptBezug1Nummer,
            Bezugsart? hauptBezug2Art,
            string hauptBezug2Nummer,
            string hauptadresse1,
            string hauptadresse2,
            string hauptadresse3,
            int ordnerId,
            string betreff,
            string bemerkung,
            string dokumententyp,
            string benutzerfeld1,
            string benutzerfeld2,
            string benutzerfeld3,
            string benutzerfeld4,
            string benutzerfeld5,
            Bezugsart[] freieBezugArten,
            string[] freieBezugNummern,
            string[] freieBemerkungen,
            Anlagenart[] freieBezugArtWartung,
            Anlagenart hVorgangsArtWartung = Anlagenart.Keine,
            Anlagenart hBezugsArtWartung1 = Anlagenart.Keine,
            Anlagenart hBezugsArtWartung2 = Anlagenart.Keine
            )
        {
            _logger.LogTrace("{Method} ({fileName}, {hauptVorgangArt}, {hauptVorgangNummer}, {hauptBezug1Art}, " +
                             "{hauptBezug1Nummer}, {hauptBezug2Art}, {hauptBezug2Nummer}, {hauptadresse1}, {hauptadresse2}, {hauptadresse3}, " +
                             "{ordnerId}, {betreff}, {bemerkung}, {dokumententyp}, {benutzerfeld1}, {benutzerfeld2}, {benutzerfeld3}, {benutzerfeld4}, {benutzerfeld5}, " +
                             "{freieBezugArten}, {freieBezugNummern}, {freieBemerkungen}, " +
                             "+{hVorgangsArtWartung}, {hBezugsArtWartung1}, {hBezugsArtWartung2})", nameof(AddEintragAsync), fileName, hauptVorgangArt, hauptVorgangNummer, hauptBezug1Art,
                hauptBezug1Nummer, hauptBezug2Art, hauptBezug2Nummer, hauptadresse1, hauptadresse2, hauptadresse3,
                ordnerId, betreff, bemerkung, dokumententyp, benutzerfeld1, benutzerfeld2, benutzerfeld3, benutzerfeld4, benutzerfeld5,
                freieBezugArten, freieBezugNummern, freieBemerkungen, hVorgangsArtWartung, hBezugsArtWartung1, hBezugsArtWartung2);

            // The global archive write right is checked first; the folder-specific right for
            // ordnerId is checked right after it.
            await _rechtService.EnsureZugriffAsync(Recht._19000Archiv, RechtLevel.Schreibrecht);

            // Rights are compared by their enum order, so any level below Schreibrecht is rejected
            // with a missing-rights exception.
            var rechtLevel = await _archivRechtService.GetVerzeichnisrechtAsync(ordnerId);
            if (rechtLevel < RechtLevel.Schreibrecht)
            {
                throw new AlvedorMissingRightsException(Zugriff.Schreibrecht, rechtLevel, RechtLevel.Schreibrecht);
            }
            
            // Addresses are validated before the transaction opens, so an unknown address kürzel
            // aborts the call before any row is written.
            await EnsureAdressenValidAsync(hauptadresse1, hauptadresse2, hauptadresse3);
            
            // Loaded outside the transaction. It becomes the ArchivId of the new revision and
            // throws if no archive has Attribut 0.
            var archivId = await LoadAktiveArchivIdAsync();

            ArchivHeader? archivHeader = null;

            // The metadata saves and the blob insert run before Commit, so a failing blob insert
            // can still roll back the header, file and revision rows.
            var transaction = _ctx.OpenSerializableTransaction();
            try
            {
                // One header holds one file with one revision. A folder link is attached only when
                // ordnerId is 0 or greater, so -1 produces no link. StrukturFix is 0 for positive
                // folders and otherwise the ordnerId itself: 12 gives 0, 0 gives 0, and -1 gives
                // -1.
                archivHeader = new ArchivHeader
                               {
                                   Betreff = betreff,
                                   Bemerkung = bemerkung,
                                   Benutzerfeld1 = benutzerfeld1,
                                   Benutzerfeld2 = benutzerfeld2,
                                   Benutzerfeld3 = benutzerfeld3,
                                   Benutzerfeld4 = benutzerfeld4,
                                   Benutzerfeld5 = benutzerfeld5,
                                   ArchivVerzeichnisLink = ordnerId >= 0
                                       ? new ArchivVerzeichnisLink { VerzeichnisId = ordnerId}
                                       : null,
                                   ErstelltAm = DateTime.Now,
                                   ErstelltVon = _benutzerContext.Anmeldekuerzel,
                                   Geloescht = false,
                                   DokumentTyp = dokumententyp,
                                   HVorgangsArt = (Bezugsart?)hauptVorgangArt,
                                   HVorgangsNr = hauptVorgangNummer,
                                   HBezugsArt1 = hauptBezug1Art,
                                   HBezugsNr1 = hauptBezug1Nummer,
                                   HBezugsArt2 = hauptBezug2Art,
                                   HBezugsNr2 = hauptBezug2Nummer,
                                   HAdrNrGes1 = hauptadresse1,
                                   HAdrNrGes2 = hauptadresse2,
                                   HAdrNrGes3 = hauptadresse3,
                                   HVorgangsArtWartung = hVorgangsArtWartung,
                                   HBezugsArtWartung1 = hBezugsArtWartung1,
                                   HBezugsArtWartung2 = hBezugsArtWartung2,
                                   OrdnerId = ordnerId,
                                   ManuellArchiviert = true,
                                   StrukturFix = ordnerId > 0 ? 0 : ordnerId,
                                   Files = new[]
                                           {
                                               new ArchivFiles
                                               {
                                                   // This file starts with exactly one revision,
                                                   // numbered 0. Later versions are appended by
                                                   // AttachRevisionAsNewRevisionAsync.
                                                   NurLink = false,
                                                   Revisions = new[]
                                                               {
                                                                   new ArchivFilesRevision
                                                                   {
                                                                       // Dateiendung is the text after the last dot:
                                                                       // "bericht.v2.pdf" gives "pdf", "README" gives an
                                                                       // empty string, and "datei." also gives an empty
                                                                       // string. SizeInByte reads file.Length, so the
                                                                       // stream must be seekable.
                                                                       ZipLocked = false,
                                                                       ZipName =  null,
                                                                       ErstelltVon = _benutzerContext.Anmeldekuerzel,
                                                                       ErstelltAm = DateTime.Now,
                                                                       Revision = 0,
                                                                       Dateiname = fileName,
                                                                       IsUploaded = true,
                                                                       ArchivId =  archivId,
                                                                       DateiLfdNr = -1,
                                                                       Dateiendung = fileName.LastIndexOf(".", StringComparison.CurrentCultureIgnoreCase) >= 0 ? fileName[(fileName.LastIndexOf(".", StringComparison.CurrentCultureIgnoreCase) + 1)..] : string.Empty,
                                                                       SizeInByte = file.Length
                                                                   }
                                                               }
                                               }
                                           }
                               };
                
                // Adding the header also queues its nested file and revision through the object
                // graph.
                _ctx.ArchivHeader.Add(archivHeader);
                // This first save assigns archivHeader.Id and the revision id, which the relation
                // rows and the blob insert need.
                await _ctx.SaveChangesAsync();
                
                // The four free-relation arrays are read in parallel by index. The other three
                // must be at least as long as freieBezugArten, or an IndexOutOfRangeException
                // leaves the transaction uncommitted.
                for (var i = 0; i < freieBezugArten.Length; i++)
                {
                    _ctx.ArchivRelations.Add(new ArchivRelations
                    {
                       ArchivHeaderId = archivHeader.Id,
                       BezugsArt = freieBezugArten[i],
                       BezugsBemerkung = freieBemerkungen[i],
                       BezugsNr = freieBezugNummern[i],
                       ErstelltAm = DateTime.Now,
                       ErstelltVon = _benutzerContext.Anmeldekuerzel,
                       BezugsArtWartung = freieBezugArtWartung[i]
                    });
                }
                // Persists the free relations. When freieBezugArten is empty this save has nothing
                // to write.
                await _ctx.SaveChangesAsync();
                
                // First() is exact here because the header was built with a single file holding a
                // single revision.
                var revisionId = archivHeader.Files.First().Revisions.First().Id;

                try
                {
                    // The blob row references the revision id, so it can only be written after the
                    // revision has been saved.
                    await SaveFileIntoBlobAsync(revisionId, file);
                }
                catch (Exception ex)
                {
                    // Rolls back the metadata written so far, then rethrows with the original
                    // exception as the inner exception.
                    transaction.Rollback();
                    throw new AlvedorInvalidOperationException("Fehler bei AddEintragAsync: " + ex.Message, ex);
                }

                // Reached only when the blob insert succeeded; exceptions thrown earlier skip the
                // commit.
                transaction.Commit();

                // AlsRevisionAngelegt is false because a new header was created, not a revision of
                // an existing file.
                return new DtoAddArchivEintragResult
                       {
                           AlsRevisionAngelegt = false,
                           ArchivHeader = archivHeader.Id,
                           RevisionId = revisionId
                       };
            }
            finally
            {
                // Runs on every exit path, including exceptions thrown before the explicit
                // rollback.
                transaction?.Dispose();
            }
        }

        /// <summary>
        /// Adds another file, starting at revision 0, to an existing header. It follows the same
        /// save-then-blob-then-commit sequence as AddEintragAsync but does no address validation.
        /// </summary>
        public async Task<DtoAddArchivEintragResult> AttachFileAsync(
            int headerId,
            string fileName,
            Stream file
        )
        {
            _logger.LogTrace("{Method} ({filename}, {file})", nameof(AttachFileAsync), fileName, nameof(file));

            await _rechtService.EnsureZugriffAsync(Recht._19000Archiv, RechtLevel.Schreibrecht);
            
            // An unknown headerId fails before any right is queried beyond the global archive
            // write right.
            var archivHeader = await _ctx.ArchivHeader
                                         .Where(h => h.Id == headerId)
                                         .FirstOrDefaultAsync();

            if (archivHeader == null)
            {
                throw new AlvedorDataException($"Der Archiv-Eintrag mit Archiv-Header-ID \"{headerId}\" wurde nicht gefunden.");
            }

            // A header without OrdnerId is checked against the rights of folder 0.
            var rechtLevel = await _archivRechtService.GetVerzeichnisrechtAsync(archivHeader.OrdnerId ?? 0);
            if (rechtLevel < RechtLevel.Schreibrecht)
            {
                throw new AlvedorMissingRightsException(Zugriff.Schreibrecht, rechtLevel, RechtLevel.Schreibrecht);
            }

            // The new revision is always assigned to the currently active archive, regardless of
            // where the header's other files are stored.
            var archivId = await LoadAktiveArchivIdAsync();
            
            var transaction = _ctx.OpenSerializableTransaction();
            try
            {
                // Linked to the header by foreign key only; the header entity itself is not
                // modified.
                var newArchivFile = new ArchivFiles
                                    {
                                        ArchivHeaderId = headerId,
                                        NurLink = false,
                                        Revisions = new[]
                                                    {
                                                        new ArchivFilesRevision
                                                        {
                                                            // Same revision defaults as in AddEintragAsync:
                                                            // revision 0, marked uploaded, and the extension
                                                            // taken after the last dot.
                                                            ZipLocked = false,
                                                            ZipName =  null,
                                                            ErstelltVon = _benutzerContext.Anmeldekuerzel,
                                                            ErstelltAm = DateTime.Now,
                                                            Revision = 0,
                                                            Dateiname = fileName,
                                                            IsUploaded = true,
                                                            ArchivId =  archivId,
                                                            DateiLfdNr = -1,
                                                            Dateiendung = fileName.LastIndexOf(".", StringComparison.CurrentCultureIgnoreCase) >= 0 ? fileName[(fileName.LastIndexOf(".", StringComparison.CurrentCultureIgnoreCase) + 1)..] : string.Empty,
                                                            SizeInByte = file.Length
                                                        }
                                                    }
                                    };
                
                _ctx.ArchivFiles.Add(newArchivFile);
                // A single save inserts the file and its revision and assigns the revision id used
                // for the blob.
                await _ctx.SaveChangesAsync();
                
                var revisionId = newArchivFile.Revisions.First().Id;

                try
                {
                    // If the blob insert fails, the new file and revision are rolled back; the
                    // header stays untouched.
                    await SaveFileIntoBlobAsync(revisionId, file);
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new AlvedorInvalidOperationException("Fehler bei AddEintragAsync: " + ex.Message, ex);
                }

                // Committed only after the blob row exists.
                transaction.Commit();

                // Returns the caller's headerId, since no new header was created.
                return new DtoAddArchivEintragResult
                       {
                           AlsRevisionAngelegt = false,
                           ArchivHeader = headerId,
                           RevisionId = revisionId
                       };
            }
            finally
            {
                transaction?.Dispose();
            }
        }
        
        /// <summary>
        /// revisionId names the revision the upload is based on. If it is the newest revision of
        /// its file, the upload becomes the next revision. Otherwise a new header is created that
        /// copies the original's metadata. Example: a file has revisions 0, 1 and 2. Uploading
        /// against 2 creates revision 3. Uploading against 1 finds that revision 2 exists and
        /// creates a new header.
        /// </summary>
        public async Task<DtoDataSavedResult<int, DtoAddArchivEintragResult>> AddRevisionAsync(
            int archivHeaderId,
            int revisionId,
            string fileName,
            Stream file)
        {
            _logger.LogTrace("{Method} ({archivHeaderId}, {filename}, {revisionId}, {file})", nameof(AddRevisionAsync), archivHeaderId, revisionId, fileName, nameof(file));

            await _rechtService.EnsureZugriffAsync(Recht._19000Archiv, RechtLevel.Schreibrecht);

            // Sibling revisions are included so the newest-revision test needs no second query.
            // The header is included for the folder check and for copying metadata.
            var revision = await _ctx.ArchivFilesRevision
                                     .Include(a => a.ArchivFile.Revisions)
                                     .Include(a => a.ArchivFile.ArchivHeader)
                                     .Where(h => h.Id == revisionId)
                                     .FirstOrDefaultAsync();
            
            // A revision that belongs to a different header is reported the same way as a missing
            // one.
            if (revision == null || revision.ArchivFile.ArchivHeaderId != archivHeaderId)
            {
                throw new AlvedorDataException($"Der Archiv-Eintrag zu Revision-ID \"{revisionId}\" wurde nicht gefunden.");
            }

            // The folder right is taken from the header that owns the revision; a null OrdnerId
            // falls back to folder 0.
            var rechtLevel = await _archivRechtService.GetVerzeichnisrechtAsync(revision.ArchivFile.ArchivHeader.OrdnerId ?? 0);
            if (rechtLevel < RechtLevel.Schreibrecht)
            {
                throw new AlvedorMissingRightsException(Zugriff.Schreibrecht, rechtLevel, RechtLevel.Schreibrecht);
            }
            
            // True when no sibling revision has a higher number, that is, when the base revision
            // is the newest one.
            if (!revision.ArchivFile.Revisions.Any(r => r.Revision > revision.Revision))
            {
                // Keeps the file name and extension of the base revision; fileName is not passed
                // on in this branch.
                return await AttachRevisionAsNewRevisionAsync(revisionId, file, revision);
            }
            else
            {
                // AddEintragAsync repeats the rights checks and address validation for the copied
                // values, so an address that no longer exists makes this branch throw.
                return await AttachRevisionAsNewHeaderAsync(revisionId, fileName, file, revision.ArchivFile.ArchivHeader);
            }
        }
        
        /// <summary>
        /// A hard delete happens only when every revision of the header has IsUploaded true and the
        /// current user created the header. A hard delete removes the blobs and all rows. In every
        /// other case the header is only flagged Geloescht, which requires Loeschrecht.
        /// </summary>
        public async Task DeleteEintragAsync(int headerId)
        {
            _logger.LogTrace("{Method} ({headerId})",  nameof(DeleteEintragAsync), headerId);

            var archivHeader = await _ctx.ArchivHeader.Where(h => h.Id == headerId).FirstOrDefaultAsync();
            if (archivHeader == null)
            {
                throw new AlvedorDataException($"Der Archiv-Eintrag mit Archiv-Header-ID \"{headerId}\" wurde nicht gefunden.");
            }

            // Flattens the revisions of all the header's files into id, upload flag and archive
            // id. These values feed both the branch decision and the blob deletes.
            var revisions = await _ctx.ArchivFiles
                                      .Include(f => f.Revisions)
                                      .Where(f => f.ArchivHeaderId == headerId)
                                      .SelectMany(f => f.Revisions)
                                      .Select(r => new {r.Id, r.IsUploaded, r.ArchivId})
                                      .ToListAsync();

            // With no revisions at all, All() is true, so only the creator comparison decides the
            // branch.
            if (!revisions.All(r => r.IsUploaded == true) || archivHeader.ErstelltVon != _benutzerContext.Anmeldekuerzel)
            {
                // The global delete right is checked first; the folder delete right is checked
                // below it.
                await _rechtService.EnsureZugriffAsync(Recht._19000Archiv, RechtLevel.Loeschrecht);
            
                var rechtLevel = await _archivRechtService.GetVerzeichnisrechtAsync(archivHeader.OrdnerId ?? 0);
                if (rechtLevel < RechtLevel.Loeschrecht)
                {
                    throw new AlvedorMissingRightsException(Zugriff.Schreibrecht, rechtLevel, RechtLevel.Loeschrecht);
                }
                
                // Soft delete: the header row stays in place with its files and blobs, and only
                // the flag and change stamps are updated.
                archivHeader.Geloescht = true;
                archivHeader.GeaendertAm = DateTime.Now;
                archivHeader.GeaendertVon = _benutzerContext.Anmeldekuerzel;
                await _ctx.SaveChangesAsync();
            }
            else
            {
                // Blob rows live per archive database, so revisions are grouped by ArchivId and
                // each group is deleted against its archive's Pfad. Archives without Attribut 0
                // are absent from the dictionary, so their blobs are not touched here.
                foreach (var archivPfadPair in
                         await LoadArchivPfadeAsync(revisions.Select(f => f.ArchivId).Distinct()))
                {
                    var currentRevisionIds = revisions
                                             .Where(f => f.ArchivId == archivPfadPair.Key)
                                             .Select(f => f.Id)
                                             .ToArray();
                    
                    // Blobs are deleted over separate connections before the Entity Framework
                    // removals are saved below.
                    await DeleteAllFilesFromArchivAsync(archivPfadPair.Value, currentRevisionIds);
                }
                
                // Only marks the header for deletion; nothing is sent to the database until the
                // save at the end of this branch.
                _ctx.ArchivHeader.Remove(archivHeader);
                
                // Only the ids are loaded. Stub entities carrying just the Id are then attached
                // for removal, so the full rows never need to be read.
                var verzeichisLinkIds = await _ctx.ArchivVerzeichnisLink
                                                  .Where(l => l.ArchivHeaderId == headerId)
                                                  .Select(l => l.Id)
                                                  .ToListAsync();
                
                _ctx.ArchivVerzeichnisLink.RemoveRange(verzeichisLinkIds.Select(i => new ArchivVerzeichnisLink {Id = i}));
                
                var relationIds = await _ctx.ArchivRelations
                                            .Where(r => r.ArchivHeaderId == headerId)
                                            .Select(r => r.Id)
                                            .ToListAsync();
                
                _ctx.ArchivRelations.RemoveRange(relationIds.Select(i => new ArchivRelations {Id = i}));
                // Reuses the revision ids collected earlier instead of querying the revisions
                // again.
                _ctx.ArchivFilesRevision.RemoveRange(revisions.Select(i => new ArchivFilesRevision {Id = i.Id}));
                
                // File ids are queried separately because the earlier projection kept only
                // revision fields.
                var deleteFileIds = await _ctx.ArchivFiles
                                              .Where(f => f.ArchivHeaderId == headerId)
                                              .Select(f => f.Id)
                                              .ToListAsync();
                
                _ctx.ArchivFiles.RemoveRange(deleteFileIds.Select(i => new ArchivFiles {Id = i}));
                // A single save issues the deletes for the header, links, relations, revisions and
                // files together.
                await _ctx.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Collects the non-empty kürzel and removes duplicates, then requires the database to
        /// match each one exactly once. Example: "A1", "A1", null gives ["A1"], which passes when
        /// one address has AdrNrGes "A1". If all three are empty, the list and the count are both
        /// 0, so the check passes.
        /// </summary>
        private async Task EnsureAdressenValidAsync(string hauptadresse1, string hauptadresse2, string hauptadresse3)
        {
            _logger.LogTrace("{Method} ({hauptadresse1}, {hauptadresse2}, {hauptadresse3})", nameof(EnsureAdressenValidAsync), hauptadresse1, hauptadresse2, hauptadresse3);
            
            List<string> adresskuerzel = new List<string>();
            if (!string.IsNullOrEmpty(hauptadresse1))
            {
                adresskuerzel.Add(hauptadresse1);
            }
            if (!string.IsNullOrEmpty(hauptadresse2))
            {
                adresskuerzel.Add(hauptadresse2);
            }
            if (!string.IsNullOrEmpty(hauptadresse3))
            {
                adresskuerzel.Add(hauptadresse3);
            }
            adresskuerzel = adresskuerzel.Distinct().ToList();
            
            var count = await _ctx.AdrAdressen
                                  .Where(a => adresskuerzel.Contains(a.AdrNrGes))
                                  .CountAsync();

            // A missing kürzel lowers the count. More than one row with the same AdrNrGes raises
            // it; either mismatch throws.
            if (adresskuerzel.Count != count)
            {
                throw new AlvedorInvalidOperationException("Mindestens ein zu verknüpfendes Adress-Kürzel ist nicht vorhanden.");
            }
        }
        
        
        /// <summary>
        /// Inserts the file bytes for one revision. The hash is computed first because
        /// BuildHashAsync reads the stream to its end and then rewinds it to position 0, so the
        /// insert below reads the whole file again.
        /// </summary>
        private async Task SaveFileIntoBlobAsync(
            int revisionId,
            Stream file
        )
        {
            _logger.LogTrace("{Method} ({revisionId}, {file})", nameof(SaveFileIntoBlobAsync), revisionId, nameof(file));

            // The license info decides both the target database, via Pfad, and the fkArchive
            // value, via Id.
            var lizenzInfo = await _archivServiceContextSql.GetAktivesArchivLizenzInfoAsync();
            var checkSum = await BuildHashAsync(file, lizenzInfo);
            
            var cs = _dbConnectionStringHelper.BuildStandardSqlConnectionString(lizenzInfo.Pfad);
            
            await using var connection = new SqlConnection(cs);
            connection.Open();
            
            // ServerTime is filled from the same @ErstelltAm parameter as ErstelltAm, and
            // Thumbnail is left null.
            await using var cmd = new SqlCommand(@"
INSERT INTO [dbo].[ArchivDateiBlob]
   ([fkArchivFilesRevision]
   ,[fkArchive]
   ,[Datei]
   ,[DateiGuid]
   ,[ErstelltVon]
   ,[ErstelltAm]
   ,[CheckHash]
   ,[ServerTime]
   ,[Thumbnail])
VALUES
   (@fkArchivFilesRevision
   ,@fkArchive
   ,@Datei
   ,@DateiGuid
   ,@ErstelltVon
   ,@ErstelltAm
   ,@CheckHash
   ,@ErstelltAm
   ,null)", connection);

            cmd.Parameters.AddWithValue("fkArchivFilesRevision", revisionId);
            cmd.Parameters.AddWithValue("fkArchive", lizenzInfo.Id);
            // The stream itself is passed as the value of the parameter, so the file content is
            // read from the stream when the command executes.
            cmd.Parameters.AddWithValue("Datei", file);
            // A fresh Guid is generated for every blob row, including each new revision of the
            // same file.
            cmd.Parameters.AddWithValue("DateiGuid", Guid.NewGuid());
            cmd.Parameters.AddWithValue("ErstelltVon", _benutzerContext.Anmeldekuerzel);
            cmd.Parameters.AddWithValue("ErstelltAm", DateTime.Now);
            cmd.Parameters.AddWithValue("CheckHash", checkSum);

            await cmd.ExecuteNonQueryAsync();
        }
        
        private async Task DeleteAllFilesFromArchivAsync(string pfad, int[] revisionIds)
        {
            _logger.LogTrace("{Method} ({pfad}, {revisionIds})", nameof(DeleteAllFilesFromArchivAsync), pfad, revisionIds);
            
            var cs = _dbConnectionStringHelper.BuildStandardSqlConnectionString(pfad);
            await using var sqlConnection = new SqlConnection(cs);

            try
            {
                // A connection failure is wrapped so the caller receives the archive deletion
                // error instead of the raw SQL exception.
                sqlConnection.Open();
            }
            catch (Exception ex)
            {
                throw new AlvedorInvalidOperationException("Fehler beim Löschen der Archiv-Dokumente", ex);
            }
            
            // The {0} placeholder only ever receives the generated parameter names; the ids
            // themselves are bound as parameter values.
            const string sql = "Delete from [dbo].[ArchivDateiBlob] where fkArchivFilesRevision IN ({0})";

            var paramNames = revisionIds.Select((_, i) => "@Id" + i).ToArray();
            var paramNameString = string.Join(", ", paramNames);
            await using var cmd = new SqlCommand(string.Format(sql, paramNameString), sqlConnection);

            for (var i = 0; i < paramNames.Length; i++)
            {
                cmd.Parameters.AddWithValue(paramNames[i], revisionIds[i]);
            }

            await cmd.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// The first MD5 is taken over the stream from its current position, so callers pass it at
        /// position 0. The digest is written as uppercase hex with the dashes removed, for example
        /// "AB-CD" becomes "ABCD", giving 32 characters. Without a license id this file hash is the
        /// result. Otherwise the MD5 of the text fileHash followed by the EAN code is returned.
        /// </summary>
        private async Task<string> BuildHashAsync(Stream file, DtoLizenzInfo lizenzInfo)
        {
            _logger.LogTrace("{Method} ({file}, {@lizenzInfo})", nameof(BuildHashAsync), nameof(file), lizenzInfo);

            var md5 = new MD5CryptoServiceProvider();
            await md5.ComputeHashAsync(file);
            var fileHash = BitConverter.ToString(md5.Hash).Replace("-", "");
            // Rewinds the stream so the blob insert reads the file from the start; this requires a
            // seekable stream.
            file.Position = 0;

            // An archive without a license id gets the plain file hash, and the code logs that the
            // archive is not revisionssicher.
            if (!lizenzInfo.AlvedorLizenzId.HasValue)
            {
                _logger.LogInformation("Keine Lizenzinformationen für ArchivId {archivId} gefunden. Archiv ist nicht revisionssicher.", lizenzInfo.Id);
                return fileHash;
            }

            _logger.LogTrace("Result: {@lizenzInfo}", lizenzInfo);

            var eanCode = await _archivServiceContextSql.GetEanCodeAsync(lizenzInfo);

            // A new MD5 instance is created because the first one has already produced its hash.
            md5 = new MD5CryptoServiceProvider();
            var chkBytes = Encoding.Default.GetBytes(fileHash + eanCode);
            md5.ComputeHash(chkBytes);

            return BitConverter.ToString(md5.Hash).Replace("-", "");
        }

        /// <summary>
        /// Returns the id of the first archive with Attribut 0. FirstAsync throws
        /// InvalidOperationException when there is none, which aborts the upload before any
        /// transaction opens.
        /// </summary>
        private Task<int> LoadAktiveArchivIdAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadAktiveArchivIdAsync));

            return _ctx.Archive
                       .Where(a => a.Attribut == 0)
                       .Select(a => a.Id)
                       .FirstAsync();
        }

        /// <summary>
        /// Maps archive id to Pfad for the given ids, keeping only archives with Attribut 0. Ids
        /// that fail this filter are missing from the dictionary.
        /// </summary>
        private Task<Dictionary<int, string>> LoadArchivPfadeAsync(IEnumerable<int> archivIds)
        {
            _logger.LogTrace("{Method} ({archivIds})", nameof(LoadArchivPfadeAsync), archivIds);

            return _ctx.Archive
                       .Where(a => archivIds.Contains(a.Id))
                       .Where(a => a.Attribut == 0)
                       .ToDictionaryAsync(a => a.Id, a => a.Pfad);
        }

        /// <summary>
        /// Copies the original header's metadata and free relations into a brand-new entry that
        /// holds the uploaded file. The relation fields are collected into parallel lists in the
        /// same order, so AddEintragAsync reads matching entries at each index.
        /// </summary>
        private async Task<DtoDataSavedResult<int, DtoAddArchivEintragResult>> AttachRevisionAsNewHeaderAsync(int revisionId, string fileName, Stream file, ArchivHeader originalHeader)
        {
            _logger.LogTrace("{Method} ({revisionId}, {fileName}, {file}, {originalHeader})", nameof(AttachRevisionAsNewHeaderAsync), revisionId, fileName, nameof(file), originalHeader.Id);

            var archivRelations = await _ctx.ArchivRelations.Where(r => r.ArchivHeaderId == originalHeader.Id).ToListAsync();

            var bezugsArten = new List<Bezugsart>();
            var bezugsNrn = new List<string>();
            var bezugsBemerkungen = new List<string>();
            var bezugsArtenWartung = new List<Anlagenart>();

            foreach (var archivRelation in archivRelations)
            {
                // A relation whose BezugsArt is null makes Value throw InvalidOperationException,
                // so no new entry is created.
                bezugsArten.Add(archivRelation.BezugsArt!.Value);
                bezugsNrn.Add(archivRelation.BezugsNr);
                bezugsBemerkungen.Add(archivRelation.BezugsBemerkung);
                bezugsArtenWartung.Add(archivRelation.BezugsArtWartung);
            }
            
            // A null OrdnerId becomes -1, which in AddEintragAsync means no folder link and
            // StrukturFix -1. The folder right is then checked for folder -1.
            var result = await AddEintragAsync(fileName,
                                                 file,
                                                 (Hauptbezugsart?)originalHeader.HVorgangsArt,
                                                 originalHeader.HVorgangsNr,
                                                 originalHeader.HBezugsArt1,
                                                 originalHeader.HBezugsNr1,
                                                 originalHeader.HBezugsArt2,
                                                 originalHeader.HBezugsNr2,
                                                 originalHeader.HAdrNrGes1,
                                                 originalHeader.HAdrNrGes2,
                                                 originalHeader.HAdrNrGes3,
                                                 originalHeader.OrdnerId ?? -1,
                                                 originalHeader.Betreff,
                                                 originalHeader.Bemerkung,
                                                 originalHeader.DokumentTyp,
                                                 originalHeader.Benutzerfeld1,
                                                 originalHeader.Benutzerfeld2,
                                                 originalHeader.Benutzerfeld3,
                                                 originalHeader.Benutzerfeld4,
                                                 originalHeader.Benutzerfeld5,
                                                 bezugsArten.ToArray(),
                                                 bezugsNrn.ToArray(),
                                                 bezugsBemerkungen.ToArray(),
                                                 bezugsArtenWartung.ToArray(),
                                                 originalHeader.HVorgangsArtWartung,
                                                 originalHeader.HBezugsArtWartung1,
                                                 originalHeader.HBezugsArtWartung2);

            // ClientKey carries the caller's base revision id, while Payload describes the newly
            // created header and its revision.
            return new DtoDataSavedResult<int, DtoAddArchivEintragResult>(new DtoResultSuccess())
                   {
                       ClientKey = revisionId,
                       Payload = result,
                   };
        }

        /// <summary>
        /// Appends the upload as the next revision number of the base revision's file. It keeps
        /// that revision's Dateiname and Dateiendung, so a revision numbered 2 produces revision 3
        /// with the same name.
        /// </summary>
        private async Task<DtoDataSavedResult<int, DtoAddArchivEintragResult>> AttachRevisionAsNewRevisionAsync(int revisionId, Stream file, ArchivFilesRevision revision)
        {
            _logger.LogTrace("{Method} ({revisionId},  {file}, {revision})", nameof(AttachRevisionAsNewRevisionAsync), revisionId, nameof(file), revision.Id);
            
            // Loaded before the transaction opens. The new revision may land in a different
            // archive than the earlier revisions if the active archive has changed since then.
            var archivId = await LoadAktiveArchivIdAsync();
            
            var transaction = _ctx.OpenSerializableTransaction();
            try
            {
                var neueRevision = new ArchivFilesRevision
                                   {
                                      ArchivFileId = revision.ArchivFileId,
                                      ZipLocked = false,
                                      ZipName = null,
                                      ErstelltVon = _benutzerContext.Anmeldekuerzel,
                                      ErstelltAm = DateTime.Now,
                                      Revision = revision.Revision + 1,
                                      Dateiname = revision.Dateiname,
                                      IsUploaded = true,
                                      ArchivId = archivId,
                                      DateiLfdNr = -1,
                                      Dateiendung = revision.Dateiendung,
                                      SizeInByte = file.Length
                                   };
                
                _ctx.ArchivFilesRevision.Add(neueRevision);
                // The save assigns neueRevision.Id, which becomes the blob's foreign key.
                await _ctx.SaveChangesAsync();

                try
                {
                    await SaveFileIntoBlobAsync(neueRevision.Id, file);
                }
                catch (Exception ex)
                {
                    // Removes the just-saved revision if the blob insert fails, so no revision
                    // without content is left behind.
                    transaction.Rollback();
                    throw new AlvedorInvalidOperationException("Fehler bei AttachRevisionAsNewRevisionAsync: " + ex.Message, ex);
                }

                transaction.Commit();

                // AlsRevisionAngelegt is true in this branch. The header id comes from the file
                // that was loaded with the base revision.
                return new DtoDataSavedResult<int, DtoAddArchivEintragResult>(new DtoResultSuccess())
                       {
                           ClientKey = revisionId,
                           Payload = new DtoAddArchivEintragResult
                                     {
                                         RevisionId = neueRevision.Id,
                                         AlsRevisionAngelegt = true,
                                         ArchivHeader = revision.ArchivFile.ArchivHeaderId
                                     }
                       };
            }
            finally
            {
                // Disposed on every path, including when the save itself throws before the blob
                // insert.
                transaction?.Dispose();
            }
        }
    }
}
