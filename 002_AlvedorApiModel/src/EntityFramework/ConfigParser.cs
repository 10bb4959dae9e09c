/*
 * Deserializes the settings XML on first use into a map from mandant id to its database-family
 * sections. The map is validated and then reused for every later lookup. GetDbFamilySection
 * resolves the mandant first and then the family, and throws a configuration exception if either
 * is missing.
 */
using System.Xml.Serialization;
using Alvedor.Api.Model.BnSettings;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Model.EntityFramework;

/// <summary>
/// Liest die Mandanten-Einstellungen (BnSettings.xml: mandanten/mandant/dbfamilie/section) einmal ein,
/// lässt sie vom <see cref="IMandantValidator"/> prüfen und liefert die Datenbankpfade je Mandant und Familie.
/// </summary>
internal class ConfigParser : IConfigParser
{
    private readonly Lazy<Dictionary<string, Dictionary<DatabaseFamily, DbFamilieSection>>> _mandanten;

    public ConfigParser(IBnSettingsConfiguration configuration, IMandantValidator mandantValidator, ILogger<ConfigParser> logger)
    {
        // Lazy defers reading the file until the first lookup. In its default thread-safe mode,
        // concurrent first calls read the file once. An exception thrown here is cached and
        // rethrown on every later call.
        _mandanten = new Lazy<Dictionary<string, Dictionary<DatabaseFamily, DbFamilieSection>>>(() =>
        {
            logger.LogInformation("Lese Mandanten-Einstellungen aus {path}", configuration.BnSettingsFilePath);
            using var stream = File.OpenRead(configuration.BnSettingsFilePath);
            var settings = (BnSettings.BnSettings)new XmlSerializer(typeof(BnSettings.BnSettings)).Deserialize(stream);
            // ToDictionary throws on duplicate keys. Two mandants whose ids differ only in case,
            // or two sections of the same family in one mandant, make loading fail.
            var mandanten = (settings?.Mandanten ?? []).ToDictionary(m => m.Id,
                m => (m.DbFamilien ?? []).ToDictionary(s => s.DatabaseFamily), StringComparer.OrdinalIgnoreCase);
            // Validation runs before the map is returned, so a failed check fails the Lazy as
            // well.
            mandantValidator.ValidateMandanten(mandanten);
            return mandanten;
        });
    }

    public DbFamilieSection GetDbFamilySection(string mandantname, DatabaseFamily family)
    {
        // The mandant lookup ignores case, so "Firma" and "FIRMA" find the same entry. The inner
        // family dictionary uses the default comparer.
        if (!_mandanten.Value.TryGetValue(mandantname, out var familien))
        {
            throw new AlvedorServerConfigurationException($"Der Mandant \"{mandantname}\" ist nicht (gültig) konfiguriert.");
        }

        return familien.TryGetValue(family, out var section)
            ? section
            : throw new AlvedorServerConfigurationException($"Für den Mandanten \"{mandantname}\" ist die Datenbankfamilie {family} nicht konfiguriert.");
    }
}
