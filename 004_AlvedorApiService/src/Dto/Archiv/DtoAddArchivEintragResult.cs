namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Ergebnis des Hochladens einer Datei ins Archiv: der Archiveintrag (Header) und die angelegte Revision.
/// </summary>
public class DtoAddArchivEintragResult
{
    public int ArchivHeader { get; set; }

    /// <summary>
    /// The revision belongs to ArchivHeader. AlsRevisionAngelegt tells whether that header already
    /// existed.
    /// </summary>
    public int RevisionId { get; set; }

    /// <summary>Die Datei wurde als neue Revision eines bestehenden Eintrags angelegt.</summary>
    public bool AlsRevisionAngelegt { get; set; }
}
