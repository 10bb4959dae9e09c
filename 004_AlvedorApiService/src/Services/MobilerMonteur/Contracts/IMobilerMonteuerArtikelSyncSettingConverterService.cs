/*
 * Declares an internal contract that loads DtoKatalogSyncEinstellungenMobV2 settings through
 * LoadObsoleteSettingsAsync and saves such settings through SaveAsConvertedAsync.
 */
using Alvedor.Api.Service.Dto.Mobilermonteur;

namespace Alvedor.Api.Service.Services.Mobilermonteur.Contracts;

internal interface IMobilerMonteuerArtikelSyncSettingConverterService
{
    Task SaveAsConvertedAsync(DtoKatalogSyncEinstellungenMobV2 settings);

    Task<DtoKatalogSyncEinstellungenMobV2> LoadObsoleteSettingsAsync();
}
