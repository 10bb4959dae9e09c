/*
 * Helpers that interpret registry values stored as text.
 */
using System;

namespace Alvedor.Api.Web.Extensions;

internal static class RegistryStringExtensions
{
    public static bool ConvertVb6ValueToBool(this string str)
    {
        // Only "Wahr" in any casing yields true; null, empty or any other text, including "True",
        // yields false.
        return string.Equals(str, "Wahr", StringComparison.CurrentCultureIgnoreCase);
    }

    /// <summary>
    /// Null, empty or non-numeric text returns defaultValue.
    /// </summary>
    public static int ConvertToInt(this string str, int defaultValue)
    {
        return int.TryParse(str, out var res) ? res : defaultValue;
    }
}
