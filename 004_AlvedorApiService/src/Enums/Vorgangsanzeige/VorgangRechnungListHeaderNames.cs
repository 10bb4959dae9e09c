namespace Alvedor.Api.Service.Enums.Vorgangsanzeige;

/// <summary>
/// Spalten der Rechnungen in der Vorgangsanzeige (ColumnId, ab 1 in der Reihenfolge der Spaltendefinitionen).
/// </summary>
public enum VorgangRechnungListHeaderNames
{
    /// <summary>
    /// Numbered 1 to 11 without gaps, in the order of the column definitions.
    /// </summary>
    RechnungNr = 1,
    Datum = 2,
    Adresse = 3,
    Betreff = 4,
    Art = 5,
    BruttoWert = 6,
    Restforderung = 7,
    ZahlungsStatus = 8,
    Mahnstatus = 9,
    Abteilung = 10,
    ZuProjNr = 11,
}
