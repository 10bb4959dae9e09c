using System.Globalization;

namespace Alvedor.Api.Service.Extensions;

/// <summary>
/// Uhrzeiten, wie sie als Text gespeichert sind (z. B. die Blöcke der Regelarbeitszeit "07:30").
/// </summary>
internal static class TimeSpanExtensions
{
    /// <summary>Die Uhrzeit des Textes; null, wenn der Text leer ist oder keine Uhrzeit enthält.</summary>
    public static TimeSpan? ParseTimeSpan(this string value, CultureInfo culture)
        => !string.IsNullOrWhiteSpace(value) && TimeSpan.TryParse(value.Trim(), culture, out var uhrzeit) ? uhrzeit : null;
}
