using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.Mobilermonteur;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Mobilermonteur.Contracts;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

/// <summary>
///     Service for converting object grunddaten to live grunddaten.
/// </summary>
internal class MobilerMonteuerArtikelSyncSettingConverterService : IMobilerMonteuerArtikelSyncSettingConverterService
{
    private readonly ILogger<MobilerMonteuerArtikelSyncSettingConverterService> _logger;
    private readonly ILiveGrunddatenService _grunddatenService;
    private readonly IKatalogService _katalogService;

    /// <summary>
    ///     Initializes a new instance of the <see cref="MobilerMonteuerArtikelSyncSettingConverterService" /> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="grunddatenService">The grunddaten service.</param>
    /// <param name="katalogService">The katalog service.</param>
    public MobilerMonteuerArtikelSyncSettingConverterService(ILogger<MobilerMonteuerArtikelSyncSettingConverterService> logger,
        ILiveGrunddatenService grunddatenService,
        IKatalogService katalogService)
    {
        _logger = logger;
        _grunddatenService = grunddatenService;
        _katalogService = katalogService;
    }

    /// <summary>
    ///     Saves the katalog settings with the existing kataloge.
    /// </summary>
    /// <param name="settings">Katalog sync settings.</param>
    /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
    public async Task SaveAsConvertedAsync(DtoKatalogSyncEinstellungenMobV2 settings)
    {
        _logger.LogTrace("{Method} ({settings})", nameof(SaveAsConvertedAsync), settings);

        // An empty catalog list means no restriction (see EnsureKatalogisAllowedViaSettings), so
        // it is stored as is without a catalog lookup.
        if (settings.Kataloge.Count == 0)
        {
            // Wenn keine explizite Zuordnung: mandanten-bezogene Einstellungen speichern
            await SaveValidSettingsMandantenBezogen(settings);
            return;
        }

        // Only catalogs that LoadKatalogeAsync returns are kept, and each is stored by its
        // Kuerzel. If none of the entries resolve, the list becomes empty, which the allow check
        // treats as no restriction.
        var katalogeFromSettings = await _katalogService.LoadKatalogeAsync(settings.Kataloge);
        var kataloges = katalogeFromSettings.Select(k => k.Kuerzel).ToList();
        settings.Kataloge = kataloges;

        await SaveValidSettingsMandantenBezogen(settings);
    }

    /// <summary>
    ///    Loads the obsolete settings from grunddaten.
    /// </summary>
    /// <returns>settings</returns>
    public async Task<DtoKatalogSyncEinstellungenMobV2?> LoadObsoleteSettingsAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadObsoleteSettingsAsync));

        // Reads the older, non mandant-bound entry stored under the same Grdnummer. Yields null
        // when there is no entry.
        var grunddaten = (await _grunddatenService.LoadAllgemeinAsync(new[] { MobilerMonteuerArtikelSyncSettingService.Grdnummer }))
                         .FirstOrDefault();

        return grunddaten.AsObjectAsync<DtoKatalogSyncEinstellungenMobV2>();
    }

    private async Task SaveValidSettingsMandantenBezogen(DtoKatalogSyncEinstellungenMobV2 settings)
    {
        _logger.LogTrace("{Method} ({settings})", nameof(SaveValidSettingsMandantenBezogen), settings);

        // Stored as JSON under Grdnummer, the same key LoadSettingsFromMandantenBezogenGrunddaten
        // reads back.
        var grunddaten = new DtoGrunddaten
        {
            GrdNummer = MobilerMonteuerArtikelSyncSettingService.Grdnummer,
            GrdInhalt = JsonConvert.SerializeObject(settings)
        };

        await _grunddatenService.SaveMandantenBezogenAsync(grunddaten);
    }
}
