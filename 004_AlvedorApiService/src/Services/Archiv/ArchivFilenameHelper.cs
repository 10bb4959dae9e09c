using Alvedor.Api.Service.Services.Archiv.Contracts;

namespace Alvedor.Api.Service.Services.Archiv;

/// <summary>
/// Dateiname für heruntergeladene Archivdateien: Header- und Revisions-Id hängen am Namen, damit gleichnamige Dateien verschiedener Einträge unterscheidbar bleiben.
/// </summary>
internal class ArchivFilenameHelper : IArchivFilenameHelper
{
    /// <summary>
    /// Example: "C:\daten\bericht.pdf", 12, 3 gives "bericht_12_3.pdf". A null name gives "_12_3".
    /// </summary>
    public string BuildDownloadFilename(string fullFilename, int archivHeaderId, int revisionId)
    {
        var dateiname = Path.GetFileName(fullFilename ?? string.Empty);
        return $"{Path.GetFileNameWithoutExtension(dateiname)}_{archivHeaderId}_{revisionId}{Path.GetExtension(dateiname)}";
    }
}
