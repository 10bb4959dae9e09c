using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Services.Contracts;
using ICSharpCode.SharpZipLib.Zip;

namespace Alvedor.Api.Service.Services;

/// <summary>
/// Entpackt (passwortgeschützte) Zip-Archive des Archivs und legt die temporären Pfade dafür fest.
/// </summary>
internal class ZipHelper : IZipHelper
{
    /// <summary>Die erste Datei des Archivs als Stream (Position 0); null, wenn das Archiv keine Datei enthält.</summary>
    public MemoryStream DecompressZipFile(Stream stream, string password)
    {
        // Disposing the ZipInputStream also closes the passed stream, because IsStreamOwner keeps
        // its default.
        using var zipStream = new ZipInputStream(stream) { Password = password };
        ZipEntry entry;
        while ((entry = zipStream.GetNextEntry()) != null)
        {
            // Directory entries are skipped. Only the first file entry is returned, and any later
            // entries are ignored.
            if (!entry.IsFile)
            {
                continue;
            }

            var result = new MemoryStream();
            zipStream.CopyTo(result);
            // The position is reset so the caller reads from the start.
            result.Position = 0;
            return result;
        }

        return null;
    }

    /// <summary>Ein neuer temporärer Ordner mit den Pfaden für das Zip-Archiv und die entpackte Datei darin.</summary>
    public DtoTargetPaths GetTargetPathsFromZip(string zipName, string fileName)
    {
        // Each call yields a fresh GUID folder, so concurrent calls never share paths. The folder
        // is not created here.
        var unzipFolder = Path.Combine(Path.GetTempPath(), "AlvedorUnzip", Guid.NewGuid().ToString("N"));
        return new DtoTargetPaths
        {
            UnzipFolder = unzipFolder,
            ZipFile = Path.Combine(unzipFolder, Path.GetFileName(zipName ?? "archiv.zip")),
            File = Path.Combine(unzipFolder, Path.GetFileName(fileName))
        };
    }
}
