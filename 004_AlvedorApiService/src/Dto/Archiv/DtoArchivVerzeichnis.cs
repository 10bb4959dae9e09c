namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Inhalt eines Archivverzeichnisses: seine Unterordner (System- und Benutzerordner), die Zahl seiner Einträge und der Pfad dorthin.
/// </summary>
public class DtoArchivVerzeichnis
{
    public int VerzeichnisId { get; set; }

    public int AnzahlEintraege { get; set; }

    public IEnumerable<DtoArchivOrdner> StandardOrdner { get; set; } = [];

    public IEnumerable<DtoArchivOrdner> BenutzerOrdner { get; set; } = [];

    /// <summary>
    /// The path to this folder. All three lists default to empty and are non-null unless null is
    /// assigned.
    /// </summary>
    public IEnumerable<DtoArchivBreadcrumb> Breadcrumb { get; set; } = [];
}
