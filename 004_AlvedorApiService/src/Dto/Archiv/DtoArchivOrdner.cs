namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Ein Archivverzeichnis mit der Zahl seiner Einträge; gesperrt, wenn der Benutzer kein Recht darauf hat.
/// </summary>
public class DtoArchivOrdner
{
    public int Id { get; set; }

    /// <summary>
    /// Null means the folder has no parent folder.
    /// </summary>
    public int? ParentId { get; set; }

    public string Bezeichnung { get; set; }

    public string Beschreibung { get; set; }

    public int AnzahlEintraege { get; set; }

    public bool Gesperrt { get; set; }
}
