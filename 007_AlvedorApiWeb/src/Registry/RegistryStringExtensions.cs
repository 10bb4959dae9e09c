/*
 * Converts stored registry strings into bool and int values.
 */
using System;

namespace Alvedor.Api.Web.Registry
{
    internal static class RegistryStringExtensions
    {
        public static bool ConvertVb6ValueToBool(this string str)
        {
            // Only "Wahr", in any letter case, gives true; null or any other text gives false.
            return string.Equals(str, "Wahr", StringComparison.CurrentCultureIgnoreCase);
        }

        public static int ConvertToInt(this string str, int defaultValue)
        {
            // Null, empty or non-numeric text falls back to the default, so "abc" with 8080
            // returns 8080.
            if (!int.TryParse(str, out var value))
            {
                value = defaultValue;
            }

            return value;
        }
    }
}
