using System;
using System.Globalization;

namespace Alvedor.ElasticSearch.Library.Helper;

internal static class TypeHelper
{
    /// <summary>
    /// Liefert den Wert als Literal für ein Painless-Script (Zeichenketten in einfachen Anführungszeichen).
    /// </summary>
    internal static string GetScriptStringForType(object value) => value switch
    {
        null => "null",
        bool b => b ? "true" : "false",
        DateTime d => $"'{d.ToString("o", CultureInfo.InvariantCulture)}'",
        sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal
            => Convert.ToString(value, CultureInfo.InvariantCulture),
        _ => $"'{value.ToString()!.Replace("\\", "\\\\").Replace("'", "\\'")}'",
    };
}
