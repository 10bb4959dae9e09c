/*
 * Declares an internal contract that loads the DtoKatalogSyncEinstellungenMobV2 settings and
 * offers two synchronous Ensure checks on a katalog string, the second one against settings passed
 * in.
 */
using Alvedor.Api.Service.Dto.Mobilermonteur;

namespace Alvedor.Api.Service.Services.Mobilermonteur.Contracts;

internal interface IMobilerMonteuerArtikelSyncSettingService
{
    Task<DtoKatalogSyncEinstellungenMobV2> LoadKatalogSyncEinstellungenAsync();

    void EnsureKatalogIsSet(string katalog);

    void EnsureKatalogisAllowedViaSettings(string katalog, DtoKatalogSyncEinstellungenMobV2 syncEinstellungen);
}
