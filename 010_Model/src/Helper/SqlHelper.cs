using System.Text.RegularExpressions;

namespace Alvedor.ElasticSearch.Library.Helper;

internal static class SqlHelper
{
    /// <summary>
    /// Liefert aus dem ALVEDOR-Datenbankpfad ("SQL:|server|datenbank|...|benutzer|kennwort") die DB-Kennung
    /// "server_datenbank" ohne Zugangsdaten, in Kleinbuchstaben und nur mit Buchstaben, Ziffern und '_'.
    /// </summary>
    internal static string GetCleanDbString(string alvedorDbConnectionString)
    {
        var teile = alvedorDbConnectionString.Split('|');
        var kennung = teile.Length >= 3 ? $"{teile[1]}_{teile[2]}" : alvedorDbConnectionString;
        return Regex.Replace(kennung.Trim(), "[^A-Za-z0-9_]", "_").ToLower();
    }
}
