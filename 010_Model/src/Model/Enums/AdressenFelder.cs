namespace Alvedor.ElasticSearch.Library.Model.Enums;

/// <summary>
/// Suchbare Felder des Adressen-Index (Dokumentfeld = Name in Kleinbuchstaben, siehe FieldMapperAdressen).
/// </summary>
public enum AdressenFelder
{
    Alle,
    AdrNrGes,
    Name,
    Vorname,
    Zusatz,
    Anrede,
    Strasse,
    Plz,
    Ort,
    Land,
    Kontakte,
    Hinweis,
    Selekt1,
    Selekt2
}
