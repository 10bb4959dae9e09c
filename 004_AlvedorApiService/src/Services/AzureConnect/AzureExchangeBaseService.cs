/*
 * Moves exchange files between the API and blob storage, asking the connection service for the
 * container URL on every call. An upload first writes a small JSON status blob into a folder named
 * by the GUID. It then returns that blob's URI together with the cleaned file name and the size.
 * The actual upload runs on a background task, which afterwards overwrites the status blob with
 * the file's URL. A download copies the blob named by GUID and file name into a fresh local
 * folder, checks that the path stays inside that folder, and deletes the blob afterwards.
 */
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Alvedor.Api.Service.Dto.Azure;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.AzureConnect.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Logging;
using System.Text;
using System.Text.RegularExpressions;

namespace Alvedor.Api.Service.Services.AzureConnect;

internal abstract class AzureExchangeBaseService : IAzureExchangeService
{
    protected readonly ILogger Logger;
    private readonly IAzureConnectionStringService _azureConnectionStringService;
        private readonly IAzureServiceClientFactory _azureServiceClientFactory;
        private readonly ICultureService _cultureService;
        private readonly IContentTypeProvider _contentTypeProvider;
        private readonly IArchivFilenameHelper _archivFilenameHelper;

        /// <summary>
        /// Placeholder content of the status blob until the background upload replaces it with a
        /// JSON object holding the file's url.
        /// </summary>
        private const string WirdBereitgestellt = "{\"status\": \"pending\"}";
        private const string DefaultContentType = "application/octet-stream";
        private const string JsonContentType = "application/json";
        /// <summary>
        /// Matches every character except ASCII letters, digits, whitespace, hyphen, underscore,
        /// dot and parentheses; every match is removed from upload names.
        /// </summary>
        private const string ForbiddenCharactersIso88591 = @"[^a-zA-Z0-9\s\-_.()]";

        protected AzureExchangeBaseService(ILogger logger, IAzureConnectionStringService azureConnectionStringService, IAzureServiceClientFactory azureServiceClientFactory, ICultureService cultureService, IContentTypeProvider contentTypeProvider, IArchivFilenameHelper archivFilenameHelper)
        {
            Logger = logger;
            _azureConnectionStringService = azureConnectionStringService;
            _azureServiceClientFactory = azureServiceClientFactory;
            _cultureService = cultureService;
            _contentTypeProvider = contentTypeProvider;
            _archivFilenameHelper = archivFilenameHelper;
        }

        public Task<Uri> GetConnectionStringAsync()
        {
            Logger.LogTrace("{Method} ()", nameof(GetConnectionStringAsync));

            return _azureConnectionStringService.GetConnectionStringAsync();
        }

        /// <summary>
        /// Takes ownership of fileStream: the background task disposes of it once the upload ends,
        /// so callers must not dispose of it or reuse it. Its Length must be readable, because it
        /// is read before this method returns.
        /// </summary>
        protected async Task<DtoExportInfo> UploadFileStream(Guid guid, string dateiname, Stream fileStream, int? archivHeaderId = null, int? revisionId = null)
        {
            Logger.LogTrace("{Method} ({guid}, {dateiname}, {fileStream}, {archivHeaderId}, {revisionId})", nameof(UploadFileStream), guid, dateiname, fileStream, archivHeaderId, revisionId);

            // Create a blob container client
            var containerUrl = await _azureConnectionStringService.GetConnectionStringAsync();
            var blobContainerClient = _azureServiceClientFactory.CreateBlobContainerClient(containerUrl);
            // The status blob sits beside the uploaded file in the GUID folder, which
            // Guid.ToString() writes in lower case, matching the lower-cased path
            // DownloadFileAsync builds.
            var exchangeFileName = $"{guid}/file.json";
            var exchangeBlobClient = blobContainerClient.GetBlobClient(exchangeFileName);
            var textData = Encoding.UTF8.GetBytes(WirdBereitgestellt);
            var blobOpenWriteOptions = new BlobOpenWriteOptions
                { HttpHeaders = new BlobHttpHeaders { ContentType = JsonContentType } };
            // Overwrite is true, so a repeated call for the same GUID resets the status to
            // pending. Disposing of the stream here commits the placeholder before its URI is
            // handed out.
            await using (var exchangeStream = await exchangeBlobClient.OpenWriteAsync(true, blobOpenWriteOptions))
            {
                await exchangeStream.WriteAsync(textData);
            }
            var exchangeFileUri = exchangeBlobClient.Uri;
            // The size is taken now, before the background task disposes of the stream.
            var dateigroesse = fileStream.Length;

            // Only when both ids are given is the name rebuilt by the archive helper; with one id
            // alone, the name stays unchanged.
            if (archivHeaderId != null && revisionId != null)
            {
                dateiname = _archivFilenameHelper.BuildDownloadFilename(dateiname, archivHeaderId.Value, revisionId.Value);
                Logger.LogInformation("Rename Exportfile \"{dateiname}\"", dateiname);
            }
            var dateinameOld = dateiname;
            // Ersetzen von Zeichen zur Sicherstellung der ISO-8859-1-Konformität
            dateiname = ReplaceNonIso88591Characters(dateiname);
            Logger.LogInformation("Filename \"{dateinameOld}\" converted to ISO-8859-1-Conformant filename \"{dateiname}\"", dateinameOld, dateiname);

            // Starte den Dateiuploaod zum Azure Account im Hintergrund
            Task.Factory.StartNew(() =>
            {
                Logger.LogTrace("Upload File \"{dateiname}\" to Azure Storage", dateiname);
                try
                {
                    var blobClient = blobContainerClient.GetBlobClient($"{guid}/{dateiname}");
                    // Removes a blob left by an earlier upload with the same GUID and name before
                    // uploading again.
                    blobClient.DeleteIfExists();
                    string? contentType;
                    // The content type is looked up from the file extension; an unknown extension
                    // or an empty result falls back to application/octet-stream.
                    if (!_contentTypeProvider.TryGetContentType(dateiname, out contentType) || String.IsNullOrEmpty(contentType))
                    {
                        contentType = DefaultContentType;
                    }
                    var blobHttpHeaders = new BlobHttpHeaders { ContentType = contentType };
                    blobClient.Upload(fileStream, httpHeaders: blobHttpHeaders);

                    var downloadUri = blobClient.Uri;

                    // Replaces the pending status, so the status blob now tells readers where the
                    // uploaded file can be fetched.
                    var fileDescriptionAsString = "{\"url\": \"" + downloadUri.AbsoluteUri + "\"}";
                    textData = Encoding.UTF8.GetBytes(fileDescriptionAsString);

                    Logger.LogTrace("Aktualisere Austauschdatei \"{exchangeFileName}\".", exchangeFileName);
                    using var writeStream = exchangeBlobClient.OpenWrite(true, blobOpenWriteOptions);
                    writeStream.Write(textData);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Upload File \"{dateiname}\" to Azure Storage failed", dateiname);
                }
                finally
                {
                    // Runs on success and failure alike, releasing the stream handed over by the
                    // caller.
                    fileStream.Dispose();
                }
            }, TaskCreationOptions.RunContinuationsAsynchronously);

            return new DtoExportInfo
            {
                ExchangeFileUri = exchangeFileUri,
                Dateiname = dateiname,
                Dateigroesse = dateigroesse
            };
        }

        protected async Task<(string FilePath, string FileExtension)> DownloadFileAsync(Guid guid, string serverFilename)
        {
            Logger.LogTrace("{Method} ({guid}, {serverFilename})", nameof(DownloadFileAsync), guid, serverFilename);

            // Create a blob container client
            var containerUrl = await _azureConnectionStringService.GetConnectionStringAsync();
            var blobContainerClient = _azureServiceClientFactory.CreateBlobContainerClient(containerUrl);
            // The GUID is lower-cased to match the folder that uploads write to.
            var allServerFilenames = $"{guid.ToString().ToLower(_cultureService.CurrentCulture)}/{serverFilename}";
            var blobClient = blobContainerClient.GetBlobClient(allServerFilenames);

            // A missing blob is reported as an error instead of producing an empty local file.
            if (!await blobClient.ExistsAsync())
            {
                throw new AlvedorInvalidOperationException("Die angeforderte Datei \"" + serverFilename +
                                                       "\" exisitert nicht.");
            }

            // DownloadContentAsync buffers the whole blob in memory before it is written to disk.
            var fileContent = await blobClient.DownloadContentAsync();
            // Each download gets its own directory under the local application data folder, named
            // by a new GUID, so concurrent downloads of the same name cannot collide.
            var assemblyPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Example Vendor\\Alvedor.Api.ArchivFiles\\", Guid.NewGuid().ToString());
            var assemblyDirectory = new DirectoryInfo(assemblyPath);
            if (!assemblyDirectory.Exists)
            {
                assemblyDirectory.Create();
            }

            // The trailing separator stops a sibling folder such as ...\abc1 from passing for
            // ...\abc. A serverFilename like "..\x.txt" resolves outside the base and is rejected.
            var basePath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(assemblyPath)) + Path.DirectorySeparatorChar;
            var filePath = Path.GetFullPath(Path.Combine(assemblyPath, serverFilename));
            if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new AlvedorInvalidOperationException("Der Dateiname \"" + serverFilename +
                                                       "\" ist ungültig.");
            }

            var file = new FileInfo(filePath);
            if (file.Exists)
            {
                file.Delete();
            }

            await using var fs = file.Create();
            await fileContent.Value.Content.ToStream().CopyToAsync(fs);
            // The blob is deleted only after the local copy has been written, so each download
            // consumes its file from the container.
            await blobClient.DeleteAsync();

            // For "bericht.pdf" this returns the full local path and "pdf"; a name without an
            // extension gives an empty string.
            return (filePath, file.Extension.TrimStart('.'));
        }

        private string ReplaceNonIso88591Characters(string value)
        {
            // The first replacement turns a combining diaeresis into "e", so decomposed umlauts
            // come out like the precomposed ones below. For example, "Prüfbericht #3.pdf" becomes
            // "Pruefbericht 3.pdf" once the regex has also removed "#".
            value = value
                .Replace(@"̈", "e")
                .Replace("Ä", "Ae")
                .Replace("ä", "ae")
                .Replace("Ö", "Oe")
                .Replace("ö", "oe")
                .Replace("Ü", "Ue")
                .Replace("ü", "ue")
                .Replace("ß", "ss");
            // Characters not handled above, such as é or €, are dropped rather than
            // transliterated.
            return Regex.Replace(value, ForbiddenCharactersIso88591, "");
        }
}
