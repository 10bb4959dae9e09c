namespace Alvedor.Api.Service.Extensions;

/// <summary>
/// Kürzen von Texten auf die Feldlänge der Datenbank.
/// </summary>
public static class StringExtensions
{
    /// <summary>Kürzt den Text auf höchstens <paramref name="maxLength"/> Zeichen; null bleibt null.</summary>
    public static string ShortenString(this string value, int maxLength)
        => value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);

    /// <summary>Kürzt den Text auf höchstens <paramref name="maxLength"/> Zeichen; null bleibt null.</summary>
    public static string Truncate(this string value, int maxLength) => value.ShortenString(maxLength);
}
