namespace Alvedor.Api.Service.Dto.Allgemein;

/// <summary>
/// Pfade beim Entpacken einer Archivdatei: Entpack-Ordner, Zip-Datei und Zieldatei.
/// </summary>
public class DtoTargetPaths
{
    public string UnzipFolder { get; set; }

    public string ZipFile { get; set; }

    /// <summary>
    /// The target file, taken from ZipFile and extracted into UnzipFolder.
    /// </summary>
    public string File { get; set; }
}
