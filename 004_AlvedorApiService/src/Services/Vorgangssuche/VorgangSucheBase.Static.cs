using System.Text.RegularExpressions;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

/// <summary>
/// Gemeinsames der Vorgangssuchen (VorgangSucheBase&lt;TEntity, TResult, TSortKey&gt; und die Adress-Suche über Elasticsearch).
/// </summary>
internal static class VorgangSucheBase
{
    /// <summary>
    /// Zerlegt den Suchbegriff in Filter <c>feld:wert</c> bzw. <c>feld:"wert mit Leerzeichen"</c> (Gruppen "feld" und "wert")
    /// und Begriffe <c>wort</c> bzw. <c>"mehrere Wörter"</c> (Gruppe "begriff").
    /// </summary>
    public static readonly Regex SuchbegriffSplit = new(
        @"(?<feld>[\p{L}\d_]+):(?:""(?<wert>[^""]*)""|(?<wert>\S+))|""(?<begriff>[^""]+)""|(?<begriff>\S+)",
        RegexOptions.Compiled);
}
