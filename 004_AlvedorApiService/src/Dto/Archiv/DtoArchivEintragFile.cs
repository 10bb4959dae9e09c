namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Eine Datei eines Archiveintrags in einer Revision.
/// </summary>
public class DtoArchivEintragFile
{
    /// <summary>
    /// Id identifies the file. RevisionId and Revision identify the stored version of it.
    /// </summary>
    public int Id { get; set; }

    public int RevisionId { get; set; }

    public int Revision { get; set; }

    public string Dateiname { get; set; }

    public string Dateityp { get; set; }

    /// <summary>Die Datei ist nur ein Link (URL).</summary>
    public bool Link { get; set; }
}
