namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Ein Archiveintrag mit seinen Dateien (jeweils der letzten Revision).
/// </summary>
public class DtoArchivEintrag
{
    /// <summary>Id des Archiveintrags (ArchivHeader), zu dem die Datei gehört.</summary>
    public int HeaderId { get; set; }

    public string Betreff { get; set; }

    public string DokumentTyp { get; set; }

    public DateTime? LetzteAenderungAm { get; set; }

    public string LetzteAenderungVon { get; set; }

    public string Dateityp { get; set; }

    public int Sortid { get; set; }

    /// <summary>
    /// Holds each file at its latest revision. Starts empty, not null.
    /// </summary>
    public IList<DtoArchivEintragFile> Files { get; set; } = new List<DtoArchivEintragFile>();
}
