namespace Alvedor.ElasticSearch.Library.Model.Enums;

/// <summary>
/// Suchbare Felder des Aktivitäten-Index (Dokumentfeld = Name in Kleinbuchstaben, siehe FieldMapperAktivitaeten).
/// </summary>
public enum AktivitaetFelder
{
    Alle,
    AktivitaetenId,
    AdrNrGes,
    Benutzerfeld1,
    Benutzerfeld2,
    Benutzerfeld3,
    Benutzerfeld4,
    Benutzerfeld5,
    Benutzerfeld6,
    Benutzerfeld7,
    Benutzerfeld8,
    Benutzerfeld9,
    Benutzerfeld10,
    Betreff,
    Selekt,
    InfoEintraege,
    VorgangsNr,
    VorgangsNr2
}
