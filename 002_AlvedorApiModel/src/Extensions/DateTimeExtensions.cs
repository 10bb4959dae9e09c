namespace Alvedor.Api.Model.Extensions;

/// <summary>
/// Compares dates only: 1899-12-30 14:00 becomes null, while 1899-12-31 00:00 is kept.
/// </summary>
public static class DateTimeExtensions
{
    /// <summary>
    /// Kleinstes Datum von VB6/Access (30.12.1899): so speichern die Altprogramme ein leeres Datum.
    /// </summary>
    public static readonly DateTime Vb6MinDate = new(1899, 12, 30);

    /// <summary>
    /// Leere Altdaten-Datumswerte (bis einschließlich <see cref="Vb6MinDate"/>) werden zu null.
    /// </summary>
    public static DateTime? Safe(this DateTime? value) =>
        value == null || value.Value.Date <= Vb6MinDate ? null : value;
}
