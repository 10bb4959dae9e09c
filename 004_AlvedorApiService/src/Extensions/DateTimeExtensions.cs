using System.Globalization;

namespace Alvedor.Api.Service.Extensions;

/// <summary>
/// Datumshilfen: Werktage addieren, iCalendar-Format.
/// </summary>
internal static class DateTimeExtensions
{
    /// <summary>Leeres Datum der Altprogramme (VB6, 30.12.1899); dieselbe Konstante wie im Modell (dieser Name verdeckt die Modellklasse in Alvedor.Api.Service.*).</summary>
    public static readonly DateTime Vb6MinDate = Model.Extensions.DateTimeExtensions.Vb6MinDate;

    /// <summary>Addiert Werktage (Montag bis Freitag); Samstage und Sonntage werden übersprungen.</summary>
    public static DateTime AddWerktage(this DateTime datum, int werktage)
    {
        // The sign gives the direction, so negative counts go back in time. Zero returns the date
        // unchanged, even on a weekend.
        var schritt = Math.Sign(werktage);
        for (var rest = Math.Abs(werktage); rest > 0;)
        {
            datum = datum.AddDays(schritt);
            // Example: Friday plus 1 gives Monday. The start day itself is never counted.
            if (datum.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday)) rest--;
        }
        return datum;
    }

    /// <summary>Datum im iCalendar-Format (yyyyMMddTHHmmss); ohne Datum leer.</summary>
    public static string ToICalFormat(this DateTime? datum)
        => datum?.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture) ?? string.Empty;
}
