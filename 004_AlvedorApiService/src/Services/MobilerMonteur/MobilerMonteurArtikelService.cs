/*
 * Serves the articles of one catalog for MobilerMonteur synchronisation. One method reports how
 * many articles a sync would deliver, and the other pages through the catalog articles listed in
 * ArtikelToSyncMobilerMonteur. Both public methods first pass the catalog through the two
 * sync-setting checks, then open a catalog-specific context from the factory. Articles are
 * projected to DtoArtikel with a mapping built per call from the caller's net and gross price
 * viewing rights.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Models.Artikel.Entities;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.Mobilermonteur;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Mobilermonteur.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal class MobilerMonteurArtikelService : IMobilerMonteurArtikelService
    {
        private readonly ILogger<MobilerMonteurArtikelService>                         _logger;
        private readonly IArtikelDbContextFactory                                      _artikelDbContextFactory;
        private readonly IRechtService                                                 _rechtService;
        private readonly IMapperConfigurationFactory                                   _mapperConfigurationFactory;
        private readonly IMobilerMonteuerArtikelSyncSettingService                     _syncSettingService;


        public MobilerMonteurArtikelService(ILogger<MobilerMonteurArtikelService> logger
                                          , IArtikelDbContextFactory              artikelDbContextFactory
                                          , IRechtService                         rechtService
                                          , IMapperConfigurationFactory mapperConfigurationFactory
                                          , IMobilerMonteuerArtikelSyncSettingService syncSettingService)
        {
            _logger                  = logger;
            _artikelDbContextFactory = artikelDbContextFactory;
            _rechtService            = rechtService;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _syncSettingService      = syncSettingService;
        }


        /// <summary>
        /// Runs both setting checks on the catalog abbreviation before delegating to the private
        /// overload, so no article query is issued until they have returned.
        /// </summary>
        public async Task<IEnumerable<DtoArtikel>> LoadArtikelAsync(string katalog, DtoKatalogSyncEinstellungenMobV2 syncEinstellungen, int offset, int count)
        {
            _logger.LogTrace("{Method} ({katalog}, {syncEinstellungen}, {offset}, {count})", nameof(LoadArtikelAsync), katalog, syncEinstellungen, offset, count);

            _syncSettingService.EnsureKatalogIsSet(katalog);
            _syncSettingService.EnsureKatalogisAllowedViaSettings(katalog, syncEinstellungen);
            return await LoadArtikelAsync(katalog, offset, count);
        }


        public async Task<long> GetArtikelCountAsync(DtoKatalog katalog, DtoKatalogSyncEinstellungenMobV2 syncEinstellungen)
        {
            _logger.LogTrace("{Method}({katalog})", nameof(GetArtikelCountAsync), katalog);

            _syncSettingService.EnsureKatalogIsSet(katalog.Kuerzel);
            _syncSettingService.EnsureKatalogisAllowedViaSettings(katalog.Kuerzel, syncEinstellungen);

            // The scope is disposed at method end and bounds the lifetime of artikelDbContext, so
            // both counts must finish before returning.
            using var scope = _artikelDbContextFactory.GetDbContext(katalog.Kuerzel, out var artikelDbContext);
            var artikelToSyncCount = await artikelDbContext.ArtikelToSyncMobilerMonteur.Where(a => a.Bereich == katalog.Kuerzel).CountAsync();
            // Example: with no sync rows, Lager and Strukturartikel off, VerwendeteArtikelSeitDays
            // 0, and 800 catalog articles against MaxArtikel 1000, katalog.Anzahl is returned.
            // With 1200 articles the result is 0, and with 50 sync rows it is 50 whatever the
            // settings. The whole-catalog count only runs when every earlier condition holds,
            // because && stops at the first false one.
            if (artikelToSyncCount <= 0 // Wenn es Artikel gibt die synchronisiert werden müssen, dann muss das mit der Anzahl direkt zurückgegeben werden
                && !syncEinstellungen.Lager // Wenn nur verwendete Artikel an den MObilen Monteur gesendet werden sollen dann muss der Filter angewendet werden
                && !syncEinstellungen.Strukturartikel // Wenn nur verwendete Artikel an den MObilen Monteur gesendet werden sollen dann muss der Filter angewendet werden
                && syncEinstellungen.VerwendeteArtikelSeitDays == 0 // Wenn nur verwendete Artikel an den MObilen Monteur gesendet werden sollen dann muss der Filter angewendet werden
                && (await artikelDbContext.ArtSatzA.Where(a => a.Bereich == katalog.Kuerzel).CountAsync() <= syncEinstellungen.MaxArtikel)) // Überprüfen ob der Katalog kleiner als die MAximale Anzahl von Artikeln ist
            {
                // This value comes from the DtoKatalog passed in, not from a query.
                return katalog.Anzahl;
            }
            // A count is never negative, so on this path the value is either the positive
            // sync-table count or 0.
            return artikelToSyncCount;
        }


        /// <summary>
        /// Returns only catalog articles that also have an ArtikelToSyncMobilerMonteur row with the
        /// same Bereich and Schluessel. Because this is an inner join, an article with several
        /// matching sync rows appears once per row.
        /// </summary>
        private async Task<IEnumerable<DtoArtikel>> LoadArtikelAsync(string katalog, int offset, int count)
        {
            _logger.LogTrace("{Method} ({katalog}, {offset}, {count})", nameof(LoadArtikelAsync), katalog, offset, count);

            var mapper = await CreateMapperAsync();
            using var scope = _artikelDbContextFactory.GetDbContext(katalog, out var dbContext);

            var artSatzAs = await dbContext.ArtSatzA
                                           .Where(a => a.Bereich == katalog)
                                           .Join(dbContext.ArtikelToSyncMobilerMonteur.Where(s => s.Bereich == katalog), artsatzA => artsatzA.Schluessel, artikelToSync => artikelToSync.Schluessel, (artsatzA, artikelToSync) => new { artsatzA, artikelToSync })
                                           .Select(j => j.artsatzA)
                                           .AsNoTracking()
                                           .OrderBy(a => a.Schluessel)
                                           .Skip(offset)
                                           .Take(count)
                                           .ProjectTo<DtoArtikel>(mapper)
                                           .ToListAsync();
            return artSatzAs;
        }


        private async Task<IConfigurationProvider> CreateMapperAsync()
        {
            _logger.LogTrace("{Method}()", nameof(CreateMapperAsync));

            // Both rights are loaded in one call, and First throws InvalidOperationException if
            // either one is absent from the result.
            var rechts = (await _rechtService.LoadRechteByIdsAsync(Recht.ArtikelAnsichtNetto, Recht.ArtikelAnsichtBrutto)).ToList();

            var nettoPreiseAnzeigen  = rechts.First(r => r.Recht == Recht.ArtikelAnsichtNetto).Level  >= RechtLevel.Lesen;
            var bruttoPreiseAnzeigen = rechts.First(r => r.Recht == Recht.ArtikelAnsichtBrutto).Level >= RechtLevel.Lesen;
            // MapArtikel takes the gross flag first and the net flag second. The configuration is
            // rebuilt on every load, so it reflects the rights at that moment.
            var mapper               = _mapperConfigurationFactory.Create(cfg => { cfg.CreateMap<ArtSatzA, DtoArtikel>().MapArtikel(bruttoPreiseAnzeigen, nettoPreiseAnzeigen); });

            return mapper;
        }
    }
}
