/*
 * Declares an internal contract for reading DtoArtikel entries of a katalog under given sync
 * settings, paged by offset and count, and for counting them as a long.
 */
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.Mobilermonteur;

namespace Alvedor.Api.Service.Services.Mobilermonteur.Contracts;

internal interface IMobilerMonteurArtikelService
{
    Task<IEnumerable<DtoArtikel>> LoadArtikelAsync(string katalog, DtoKatalogSyncEinstellungenMobV2 syncEinstellungen, int offset, int count);

    /// <summary>
    /// Unlike LoadArtikelAsync, this takes the katalog as a DtoKatalog rather than a string.
    /// </summary>
    Task<long> GetArtikelCountAsync(DtoKatalog katalog, DtoKatalogSyncEinstellungenMobV2 dtoKatalogSyncEinstellungenMobV2);
}
