/*
 * Supplies the catalog sync settings for the mobile fitter, which are stored as JSON in
 * tenant-specific master data under Grdnummer, and checks catalog names against them. Loading
 * first reads the tenant-specific record. If that is absent, it reads the obsolete record through
 * the converter service, saves it converted under the same number and reads it again. When neither
 * yields settings, defaults with a limit of 100000 articles are returned. The two Ensure methods
 * throw AlvedorArgumentException for an empty catalog name or for one the settings do not list.
 */
using Alvedor.Api.Service.Dto.Mobilermonteur;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Mobilermonteur.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

/// <summary>
///     Katalog Sync Einstellungen
/// </summary>
internal class MobilerMonteuerArtikelSyncSettingService : IMobilerMonteuerArtikelSyncSettingService
{
    private readonly ILogger<MobilerMonteuerArtikelSyncSettingService> _logger;
    private readonly ILiveGrunddatenService _grunddatenService;
    /// <summary>
    /// The converter migrates obsolete settings and writes them under this class's Grdnummer, which
    /// is what lets the second load find them.
    /// </summary>
    private readonly IMobilerMonteuerArtikelSyncSettingConverterService _mobilerMonteuerArtikelSyncSettingConverterService;

    /// <summary>
    ///     The grunddaten number of the katalog sync settings.
    /// </summary>
    public const string Grdnummer = "MOBV2KatalogSync";

    /// <summary>
    ///     Initializes a new instance of the <see cref="MobilerMonteuerArtikelSyncSettingService" /> class.
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="grunddatenService"></param>
    /// <param name="mobilerMonteuerArtikelSyncSettingConverterService"></param>
    public MobilerMonteuerArtikelSyncSettingService(
        ILogger<MobilerMonteuerArtikelSyncSettingService> logger,
        ILiveGrunddatenService grunddatenService,
        IMobilerMonteuerArtikelSyncSettingConverterService mobilerMonteuerArtikelSyncSettingConverterService)
    {
        _logger = logger;
        _grunddatenService = grunddatenService;
        _mobilerMonteuerArtikelSyncSettingConverterService = mobilerMonteuerArtikelSyncSettingConverterService;
    }

    /// <summary>
    ///     Loads the katalog sync einstellungen asynchronous.
    /// </summary>
    /// <returns></returns>
    public async Task<DtoKatalogSyncEinstellungenMobV2> LoadKatalogSyncEinstellungenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadKatalogSyncEinstellungenAsync));

        var grunddaten = await LoadSettingsFromMandantenBezogenGrunddaten();
        if (grunddaten != null)
        {
            return grunddaten;
        }

        var gdFromNonLive = await _mobilerMonteuerArtikelSyncSettingConverterService.LoadObsoleteSettingsAsync();
        if (gdFromNonLive != null)
        {
            // SaveAsConvertedAsync stores the settings tenant-specific, replacing a non-empty
            // catalog list with the short codes of the catalogs it loads. The reload therefore
            // returns the converted form rather than gdFromNonLive itself.
            await _mobilerMonteuerArtikelSyncSettingConverterService.SaveAsConvertedAsync(gdFromNonLive);
            grunddaten = await LoadSettingsFromMandantenBezogenGrunddaten();
            if (grunddaten != null)
            {
                return grunddaten;
            }
        }

        // Reached when no tenant-specific record exists and migration either found nothing or its
        // saved record could not be read back.
        _logger.LogWarning(
            "Achtung, Einstellungen für Katalogsync-MobMontV2 nicht gesetzt. Arbeite mit default values!");

        // Only MaxArtikel is set; every other property keeps whatever the settings type
        // initialises it to.
        return new DtoKatalogSyncEinstellungenMobV2
        {
            MaxArtikel = 100000
        };
    }

    /// <summary>
    ///     Ensures the katalog is set.
    /// </summary>
    /// <param name="katalog">Katalog</param>
    public void EnsureKatalogIsSet(string katalog)
    {
        _logger.LogTrace("{Method} ({katalog})", nameof(EnsureKatalogIsSet), katalog);

        // Both null and empty names are rejected.
        if (string.IsNullOrEmpty(katalog))
        {
            throw new AlvedorArgumentException("Es wurde kein Katalog angegeben.", nameof(katalog));
        }
    }

    /// <summary>
    ///     Ensures the katalog is allowed via settings.
    /// </summary>
    /// <param name="katalog">Katalog</param>
    /// <param name="syncEinstellungen">Einstellungen</param>
    /// <exception cref="AlvedorArgumentException">Der Katalog ist nicht in den Einstellungen vorhanden.</exception>
    public void EnsureKatalogisAllowedViaSettings(string katalog, DtoKatalogSyncEinstellungenMobV2 syncEinstellungen)
    {
        _logger.LogTrace("{Method} ({katalog}, {syncEinstellungen})", nameof(EnsureKatalogisAllowedViaSettings), katalog, syncEinstellungen);

        // An empty catalog list allows every catalog. Otherwise the match ignores case under the
        // current culture: with Kataloge ABC, the name abc passes and XYZ throws.
        var istKatalogInEinstellungen = syncEinstellungen.Kataloge.Count == 0 ||
                                        syncEinstellungen.Kataloge.Contains(katalog, StringComparer.CurrentCultureIgnoreCase);
        if (!istKatalogInEinstellungen)
        {
            throw new AlvedorArgumentException($"Der Katalog '{katalog}' ist nicht in den Einstellungen vorhanden!", nameof(katalog));
        }
    }

    private async Task<DtoKatalogSyncEinstellungenMobV2?> LoadSettingsFromMandantenBezogenGrunddaten()
    {
        var grunddaten = await _grunddatenService.LoadMandantenBezogenAsync(Grdnummer);

        // A null result here is what LoadKatalogSyncEinstellungenAsync treats as missing settings,
        // sending it on to migration or defaults.
        return grunddaten.AsObjectAsync<DtoKatalogSyncEinstellungenMobV2>();
    }
}
