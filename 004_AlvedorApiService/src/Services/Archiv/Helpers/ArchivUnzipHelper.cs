/*
 * Prepares the stored bytes of an archived file revision for reading. It asks the zip helper for
 * target paths and creates the unzip folder. When the revision names a zip, it writes the archive
 * to disk and returns the decompressed content; otherwise it wraps the raw bytes in a stream. The
 * target paths are returned with the stream so the caller can later remove the folder through
 * DeleteUnzipFolder.
 */
using Alvedor.Api.Model.Entities.Archivdaten;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.Helpers;

internal class ArchivUnzipHelper : Contracts.IArchivUnzipHelper
{
    private readonly ILogger<ArchivUnzipHelper> _logger;
    private readonly Services.Contracts.IZipHelper _zipHelper;
    private readonly Archiv.Contracts.IArchivConstants _archivConstants;

    public ArchivUnzipHelper(ILogger<ArchivUnzipHelper> logger, Services.Contracts.IZipHelper zipHelper, Archiv.Contracts.IArchivConstants archivConstants)
    {
        _logger = logger;
        _zipHelper = zipHelper;
        _archivConstants = archivConstants;
    }

    public async Task<(MemoryStream Stream, Dto.Allgemein.DtoTargetPaths TargetPaths)> CreateUnzipFolderThenGetStreamAndTargetPathsForAchivFilesRevisionAsync(ArchivFilesRevision archivFilesRevision, byte[] byteArray)
    {
        _logger.LogTrace("{Method} ({archivFilesRevision},{byteArray})", nameof(CreateUnzipFolderThenGetStreamAndTargetPathsForAchivFilesRevisionAsync), archivFilesRevision, byteArray);

        #region Create the unziped folder for the archiv files

        // The folder is created before the zip name is checked, so the returned paths point to an
        // existing folder even when no unpacking happens.
        var targetPaths = CreateUnzipFolderForArchivFilesRevision(archivFilesRevision);

        #endregion

        var stream = await GetStreamForAchivFilesRevisionAsync(targetPaths, archivFilesRevision, byteArray);

        return (stream, targetPaths);
    }

    public void DeleteUnzipFolder(Dto.Allgemein.DtoTargetPaths targetPaths)
    {
        _logger.LogTrace("{Method} ({targetPaths})", nameof(DeleteUnzipFolder), targetPaths);

        // Null paths or an empty folder name are skipped. Otherwise the folder and everything
        // inside it is deleted recursively.
        if (string.IsNullOrEmpty(targetPaths?.UnzipFolder))
        {
            return;
        }

        Directory.Delete(targetPaths.UnzipFolder, true);
    }

    private Dto.Allgemein.DtoTargetPaths CreateUnzipFolderForArchivFilesRevision(ArchivFilesRevision archivFilesRevision)
    {
        _logger.LogTrace("{Method} ({archivFilesRevision})", nameof(CreateUnzipFolderForArchivFilesRevision), archivFilesRevision);

        var targetPaths = _zipHelper.GetTargetPathsFromZip(archivFilesRevision.ZipName, archivFilesRevision.Dateiname);

        // Without target paths there is no folder to unpack into, so the revision cannot be
        // processed.
        if (targetPaths == null)
        {
            throw new Shared.Exceptions.AlvedorDataException($"Kann Ordner fuer '{archivFilesRevision.Dateiname}' nicht erstellen, Targetpaths ist null.");
        }

        var unzipFolderCreator = new DirectoryInfo(targetPaths.UnzipFolder);
        unzipFolderCreator.Create();

        return targetPaths;
    }

    private async Task<MemoryStream> GetStreamForAchivFilesRevisionAsync(Dto.Allgemein.DtoTargetPaths targetPaths, ArchivFilesRevision archivFilesRevision, byte[] byteArray)
    {
        _logger.LogTrace("{Method} ({targetPaths},{archivFilesRevision},{byteArray})", nameof(GetStreamForAchivFilesRevisionAsync), targetPaths, archivFilesRevision, byteArray);

        // A null or empty ZipName means the stored bytes are the file itself and need no
        // unpacking.
        if (string.IsNullOrEmpty(archivFilesRevision.ZipName))
        {
            _logger.LogInformation($"Laden des ByteArrays in einen Stream OHNE Zip... für revisonid {archivFilesRevision.Id}");

            return new MemoryStream(byteArray);
        }

        #region Zip-File nach lokalen Ordner schreiben

        _logger.LogInformation("Speichern der " + targetPaths.ZipFile + " in " + targetPaths.UnzipFolder);

        // The archive is written to the zip file path first. It is then reopened and passed to the
        // zip helper together with the configured password.
        await File.WriteAllBytesAsync(targetPaths.ZipFile, byteArray);

        _logger.LogInformation("Entpacken von " + archivFilesRevision.ZipName + " in " + targetPaths.UnzipFolder);

        #endregion

        return _zipHelper.DecompressZipFile(File.OpenRead(targetPaths.ZipFile), _archivConstants.ZipPassword);
    }
}
