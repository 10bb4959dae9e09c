/*
 * Moves archive files between Azure storage and the archive. The three import methods download a
 * blob to a local file through the base class. They pass a stream of that file to the upload
 * service to create a new entry, attach a file to an existing header, or add a revision.
 * Afterwards they delete the file's local directory whether the upload succeeded or not. Export
 * resolves the revision to its archive file and checks the general and directory rights. It then
 * reads the stored content into memory, unzipping it with the archive password when it was stored
 * zipped, and uploads it through the base class under the given guid.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Dto.Azure;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.AzureConnect;
using Alvedor.Api.Service.Services.AzureConnect.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv;

internal class AzureExchangeArchivService : AzureExchangeBaseService, IAzureExchangeArchivService
{
    private readonly IRechtService _rechtService;
    private readonly IArchivRechtService _archivRechtService;
    private readonly IRevisionService _revisionService;
    private readonly IZipHelper _zipHelper;
    private readonly IAlvedorContext _ctx;
    private readonly IArchivConstants _archivConstants;
    private readonly IArchivUploadService _archivUploadService;
    private readonly IAzureExchangeFilenameService _azureExchangeFilenameService;

    /// <summary>
    /// Passed as the header argument to `CheckFileValideAsync` in `EnsureAccessAsync`, where only
    /// the archive file id is at hand.
    /// </summary>
    private const int OhneHeaderId = -1;

    public AzureExchangeArchivService(
        ILogger<AzureExchangeArchivService> logger,
        IRechtService rechtService,
        IArchivRechtService archivRechtService,
        IRevisionService revisionService,
        IZipHelper zipHelper,
        IAlvedorContext ctx,
        IArchivConstants archivConstants,
        IAzureConnectionStringService azureConnectionStringService,
        IArchivUploadService archivUploadService,
        IAzureServiceClientFactory azureServiceClientFactory,
        ICultureService cultureService,
        IContentTypeProvider contentTypeProvider,
        IArchivFilenameHelper archivFilenameHelper,
        IAzureExchangeFilenameService azureExchangeFilenameService)
        : base(logger, azureConnectionStringService, azureServiceClientFactory, cultureService, contentTypeProvider, archivFilenameHelper)
    {
        _rechtService = rechtService;
        _archivRechtService = archivRechtService;
        _revisionService = revisionService;
        _zipHelper = zipHelper;
        _ctx = ctx;
        _archivConstants = archivConstants;
        _archivUploadService = archivUploadService;
        _azureExchangeFilenameService = azureExchangeFilenameService;
    }

    #region IAzureExchangeArchivService Members

    public async Task<DtoAddArchivEintragResult> ImportDateiAsync(DtoImportInfoArchiv importInfo)
    {
        Logger.LogTrace("{Method} ({importInfo})", nameof(ImportDateiAsync), importInfo);

        // The name is checked before anything is downloaded, so a rejected name fails without
        // touching storage.
        _azureExchangeFilenameService.EnsureFilenameToInsertValid(importInfo.Dateiname);

        var (filePath, _) = await DownloadFileAsync(importInfo.ContainerId, importInfo.Dateiname);
        try
        {
            // The stream is opened inside `try`. `await using` disposes it when the `try` block
            // ends, before `finally` runs, so the file is closed by the time its directory is
            // deleted.
            await using var file = new FileStream(filePath, FileMode.Open);
            // Every field of the import DTO is forwarded as its own argument; the collections are
            // copied to arrays with `ToArray`.
            return await _archivUploadService.AddEintragAsync(
                importInfo.Dateiname, file,
                importInfo.HauptVorgangArt,
                importInfo.HauptVorgangNummer,
                importInfo.HauptBezug1Art,
                importInfo.HauptBezug1Nummer,
                importInfo.HauptBezug2Art,
                importInfo.HauptBezug2Nummer,
                importInfo.Hauptadresse1,
                importInfo.Hauptadresse2,
                importInfo.Hauptadresse3,
                importInfo.OrdnerId,
                importInfo.Betreff,
                importInfo.Bemerkung,
                importInfo.Dokumententyp,
                importInfo.Benutzerfeld1,
                importInfo.Benutzerfeld2,
                importInfo.Benutzerfeld3,
                importInfo.Benutzerfeld4,
                importInfo.Benutzerfeld5,
                importInfo.FreieBezugArten.ToArray(),
                importInfo.FreieBezugNummern.ToArray(),
                importInfo.FreieBemerkungen.ToArray(),
                importInfo.FreieBezugArtWartung.ToArray(),
                importInfo.HVorgangsArtWartung,
                importInfo.HBezugsArtWartung1,
                importInfo.HBezugsArtWartung2);
        }
        finally
        {
            // This deletes the whole directory holding the downloaded file, recursively, not just
            // the file. `Directory` is null only for a path at a root, in which case nothing is
            // deleted.
            var fi = new FileInfo(filePath);
            fi.Directory?.Delete(true);
        }
    }

    public async Task<DtoAddArchivEintragResult> ImportAddtionalDateiAsync(DtoImportInfoArchivAdditionalFile importInfo)
    {
        Logger.LogTrace("{Method} ({importInfo})", nameof(ImportAddtionalDateiAsync), importInfo);

        var (filePath, _) = await DownloadFileAsync(importInfo.ContainerId, importInfo.Dateiname);
        try
        {
            await using var file = new FileStream(filePath, FileMode.Open);
            // Attaches the downloaded file to the existing archive entry identified by `HeaderId`
            // rather than creating a new entry.
            return await _archivUploadService.AttachFileAsync(importInfo.HeaderId, importInfo.Dateiname, file);
        }
        finally
        {
            var fi = new FileInfo(filePath);
            fi.Directory?.Delete(true);
        }
    }

    public async Task<DtoDataSavedResult<int, DtoAddArchivEintragResult>> ImportRevisionDateiAsync(DtoImportInfoArchivRevision importInfo)
    {
        Logger.LogTrace("{Method} ({importInfo})", nameof(ImportRevisionDateiAsync), importInfo);

        var (filePath, _) = await DownloadFileAsync(importInfo.ContainerId, importInfo.Dateiname);
        try
        {
            await using var file = new FileStream(filePath, FileMode.Open);
            // Adds the file as a revision identified by `HeaderId` and `RevisionId`; the result
            // wraps the upload result in a saved-data DTO.
            return await _archivUploadService.AddRevisionAsync(importInfo.HeaderId, importInfo.RevisionId, importInfo.Dateiname, file);
        }
        finally
        {
            var fi = new FileInfo(filePath);
            fi.Directory?.Delete(true);
        }
    }

    public async Task<DtoExportInfo> ExportDateiAsync(Guid guid, int revisionId)
    {
        Logger.LogTrace("{Method} ({guid}, {revisionId})", nameof(ExportDateiAsync), guid, revisionId);

        // `ArchivFileId` is nullable here. `null` is returned both when no revision has this id
        // and when the matching revision has no file id, and both cases lead to the same
        // exception.
        var archivefileId = await _ctx.ArchivFilesRevision
            .Where(r => r.Id == revisionId)
            .Select(r => r.ArchivFileId)
            .FirstOrDefaultAsync();

        if (archivefileId == null)
        {
            throw new AlvedorDataException($"Die angeforderte Revision \"{revisionId}\" ist nicht verfügbar.");
        }

        // Rights are checked before any content is loaded, so a denied request never reads or
        // unzips the archive data.
        await EnsureAccessAsync(archivefileId.Value);

        var (filename, stream) = await LoadFileStreamAsync(revisionId);

        return await UploadFileStream(guid, filename, stream, revisionId);
    }

    /// <summary>
    /// Access is checked in two stages: the Archiv right at level Gelb through the rights service,
    /// then the directory right for this file. A false result from the directory check is logged
    /// and turned into a directory access exception.
    /// </summary>
    private async Task EnsureAccessAsync(int archivefileId)
    {
        Logger.LogTrace("{Method} ({archivefileId})", nameof(EnsureAccessAsync), archivefileId);

        await _rechtService.EnsureZugriffAsync(Recht.Archiv, RechtLevel.Gelb);

        if (await _archivRechtService.CheckFileValideAsync(OhneHeaderId, archivefileId))
        {
            return;
        }

        Logger.LogWarning("Kein Verzeichnisrecht auf die Datei");
        throw new AlvedorZugriffVerweigertException(Zugriff.Verzeichnis);
    }

    /// <summary>
    /// Returns the stored file name with its full content in a `MemoryStream`, which the caller
    /// takes over; the local working folder is removed before returning.
    /// </summary>
    private async Task<(string filename, MemoryStream fileStream)> LoadFileStreamAsync(int revisionId)
    {
        Logger.LogTrace("{Method} ({revisionId})", nameof(LoadFileStreamAsync), revisionId);

        var file = await _revisionService.GetArchivFilesRevisionAsync(revisionId);

        if (file == null)
        {
            throw new AlvedorDataException($"Es wurde für Revision-Id \"{revisionId}\"kein Datensatz gefunden.");
        }

        if (!_revisionService.CheckArchiv(file))
        {
            throw new AlvedorDataException("Fehler beim Pruefen des Archivs.");
        }

        var file1 = file;
        // A null byte array is turned into an exception.
        var data = await _revisionService.GetByteArrayForArchivFilesRevisionAsync(file, false) ?? throw new AlvedorDataException("Die angeforderte Datei existiert nicht.");
        // Provides both the folder used for unzipping and the path where the zip bytes are
        // written.
        var targetPaths = _zipHelper.GetTargetPathsFromZip(file1.ZipName, file1.Dateiname);

        // The folder is created before `try` so that `finally` can always delete it; `Create` does
        // nothing if the folder already exists.
        var folder = new DirectoryInfo(targetPaths.UnzipFolder);
        folder.Create();

        try
        {
            MemoryStream fileStream;

            // An empty or null `ZipName` means the bytes are the file itself. Otherwise the bytes
            // are written as a zip file and decompressed into memory with the archive password.
            if (string.IsNullOrEmpty(file1.ZipName))
            {
                // no zip needed just copy
                fileStream = new MemoryStream(data);
            }
            else
            {
                await File.WriteAllBytesAsync(targetPaths.ZipFile, data);
                fileStream = _zipHelper.DecompressZipFile(File.OpenRead(targetPaths.ZipFile), _archivConstants.ZipPassword);
            }

            if (fileStream == null)
            {
                throw new AlvedorDataException($"Die angeforderte Datei \"{revisionId}\" nicht aus dem Archiv abgerufen werden.");
            }

            return (file1.Dateiname, fileStream);
        }
        finally
        {
            // Deleted in every case, including success, once the content has been read into
            // memory.
            folder.Delete(true);
        }
    }

    #endregion
}
