namespace Alvedor.Api.Service.Enums.Vorgangsanzeige;

/// <summary>
/// Spalten der Eingangsrechnungen in der Vorgangsanzeige (ColumnId, ab 1 in der Reihenfolge der Spaltendefinitionen).
/// </summary>
public enum EingangsrechnglColumnType
{
    /// <summary>
    /// The numbers follow the order of the column definitions; reordering shifts every ColumnId.
    /// </summary>
    EingangsreNummer = 1,
    Rechnungsnummer = 2,
    Rechnungsdatum = 3,
    Kreditor = 4,
    Betreff = 5,
    Rechnungsbetrag = 6,
    Status = 7,
}
