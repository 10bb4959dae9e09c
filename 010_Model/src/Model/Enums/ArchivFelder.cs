namespace Alvedor.ElasticSearch.Library.Model.Enums;

/// <summary>
/// Suchbare Felder des Archiv-Index (Dokumentfeld = Name in Kleinbuchstaben, siehe FieldMapperArchiv).
/// </summary>
public enum ArchivFelder
{
    Alle,
    ArchivFileId,
    ArchivHeaderId,
    ArchivFilesRevisionId,
    HAdrNrGes1,
    HAdrNrGes2,
    HAdrNrGes3,
    HVorgangsNr,
    HBezugsNr1,
    HBezugsNr2,
    Benutzerfeld1,
    Benutzerfeld2,
    Benutzerfeld3,
    Benutzerfeld4,
    Benutzerfeld5,
    Betreff,
    Bemerkung,
    DokumentTyp
}
