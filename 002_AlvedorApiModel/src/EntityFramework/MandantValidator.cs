/*
 * Checks each tenant's database families against settings from an INI file and drops any tenant
 * whose setup is incomplete. ValidateMandanten hands every tenant to ValidateMandant, which may
 * remove that tenant from the shared dictionary. For the user-data and catalog-control families it
 * reads the path from the INI file and stores it in the section. Any other family except
 * Bautagebuch must already hold a path that starts with "SQL:".
 */
using Alvedor.Api.Model.BnSettings;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Shared.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Model.EntityFramework;

internal class MandantValidator : IMandantValidator
{
    /// <summary>
    /// INI section name, keys and path prefix used for the lookups in the control INI file.
    /// </summary>
    private const string SqlConnect = "SQLConnect";
    private const string AlvedorUser = "ALVEDORUser";
    private const string Datacver = "DATACVER";
    private const string SqlDatbasePrefix = "SQL:";

    private readonly IBnSettingsConfiguration _configuration;
    private readonly IIniHelper _iniHelper;
    private readonly ILogger<MandantValidator> _logger;

    public MandantValidator(IBnSettingsConfiguration configuration, IIniHelper iniHelper, ILogger<MandantValidator> logger)
    {
        _configuration = configuration;
        _iniHelper = iniHelper;
        _logger = logger;
    }

    public void ValidateMandanten(Dictionary<string, Dictionary<DatabaseFamily, DbFamilieSection>> databaseDictionary)
    {
        // ToList takes a snapshot, so ValidateMandant can remove entries from databaseDictionary
        // without breaking this enumeration.
        foreach (KeyValuePair<string, Dictionary<DatabaseFamily, DbFamilieSection>> mandant in databaseDictionary.ToList())
        {
            ValidateMandant(databaseDictionary, mandant);
        }
    }

    private void ValidateMandant(Dictionary<string, Dictionary<DatabaseFamily, DbFamilieSection>> databaseDictionary, KeyValuePair<string, Dictionary<DatabaseFamily, DbFamilieSection>> mandant)
    {
        // ArtikeldatenbankSql entries are never checked or rewritten.
        foreach ((DatabaseFamily family, DbFamilieSection databaseSection) in mandant.Value.Where(p => p.Key != DatabaseFamily.ArtikeldatenbankSql))
        {
            // Benutzereadressen DB Pfad in der SQlConnect.ini prüfen
            if (family == DatabaseFamily.Benutzerdaten)
            {
                // The same key is read for every tenant, so all tenants get the same user database
                // path.
                var benutzerdatenpfad = _iniHelper.GetIniValue(_configuration.BnContrlIniFilePath, SqlConnect, AlvedorUser);

                _logger.LogInformation("Für Mandant \"{Mandant}\" ermittelter Pfad zur Benutzerdatenbank: {pfadBenutzerdatenbank}", mandant.Key, benutzerdatenpfad);

                if (string.IsNullOrEmpty(benutzerdatenpfad))
                {
                    // Bei fehlen wird der mandant aus der Liste gelöscht
                    databaseDictionary.Remove(mandant.Key);
                    // Leaving here skips the tenant's remaining families, and any sections already
                    // updated are discarded along with the tenant.
                    return;
                }

                // Anhängen des Authentifizierungsteils, falls die INI-Datei den Authentifizierungsteil in der Zeichenfolge nicht bereitstellt
                databaseSection.Pfad = benutzerdatenpfad.Split('|')!.Length < 5 ? benutzerdatenpfad + _configuration.DatabaseLoginSuffix : benutzerdatenpfad;
            }
            else // Prüfen, ob der Pfad zur Katalogssteuerdatei existiert
            if (family == DatabaseFamily.Katalogssteuerdatei)
            {
                // The tenant-specific key comes first: for tenant "A" it reads DATACVER_A and
                // falls back to plain DATACVER if that is empty.
                var pfad = _iniHelper.GetIniValue(_configuration.BnContrlIniFilePath, SqlConnect, $"{Datacver}_{mandant.Key}");

                if (string.IsNullOrEmpty(pfad))
                {
                    pfad = _iniHelper.GetIniValue(_configuration.BnContrlIniFilePath, SqlConnect, Datacver);
                }

                _logger.LogInformation("Fuer Mandant \"{Mandant}\" ermittelter Pfad zur Katalogsteuerdatei-Datenbank: {pfadKatalogsteuerdatei}", mandant.Key, pfad);

                if (string.IsNullOrEmpty(pfad))
                {
                    databaseDictionary.Remove(mandant.Key);
                    return;
                }

                // "a|b|c|d" splits into 4 parts, so the login suffix is appended, while a path
                // with 5 or more parts is kept as it is.
                databaseSection.Pfad = pfad.Split('|')!.Length < 5 ? pfad + _configuration.DatabaseLoginSuffix : pfad;
            }
            // Pfade, welche nicht mit 'SQL:' beginnen sind zu entfernen - Konfig-Fehler des Client!
            // Der Bautagebuch-Pfad ist davon ausgenommen
            else if (family != DatabaseFamily.Bautagebuch && !databaseSection.Pfad.StartsWith(SqlDatbasePrefix, StringComparison.CurrentCultureIgnoreCase))
            {
                // The prefix check ignores case, so "sql:" also passes. Benutzerdaten and
                // Katalogssteuerdatei never reach it, because their branches above handle them.
                databaseDictionary.Remove(mandant.Key);
                return;
            }
        }
    }
}
