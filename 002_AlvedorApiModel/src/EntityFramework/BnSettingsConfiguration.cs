using Alvedor.Api.Model.EntityFramework.Contracts;
using Microsoft.Extensions.Configuration;

namespace Alvedor.Api.Model.EntityFramework;

/// <summary>
/// Pfade der bnWin-Einstellungsdateien im Ordner der Einstellung "PathBnWin".
/// </summary>
internal class BnSettingsConfiguration(IConfiguration configuration) : IBnSettingsConfiguration
{
    private string PathBnWin => configuration.GetValue<string>("PathBnWin") ?? string.Empty;

    public string BnSettingsFilePath => Path.Combine(PathBnWin, "BnSettings.xml");

    public string BnContrlIniFilePath => Path.Combine(PathBnWin, "bnContrl.ini");

    /// <summary>
    /// Anmeldeteil ("Benutzer|Passwort|"), der an Datenbankpfade ohne eigenen Anmeldeteil angehängt wird (Einstellung "DatabaseLoginSuffix").
    /// </summary>
    public string DatabaseLoginSuffix => configuration.GetValue<string>("DatabaseLoginSuffix") ?? string.Empty;
}
