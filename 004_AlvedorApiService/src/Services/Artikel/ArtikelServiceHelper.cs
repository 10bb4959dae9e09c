/*
 * Loads article records, or just valid article keys, from per-area databases. Requested keys are
 * grouped by their ShortenString(4) value, and one database context is opened per group. Each
 * group's keys are sorted and queried in batches of at most ArtikelBatchSize using Contains. Batch
 * results are concatenated, de-duplicated and sorted. Article records are projected with a mapper
 * configuration built on each call from two price rights of the current rights lookup.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Artikel;

internal class ArtikelServiceHelper : IArtikelServiceHelper
{
    /// <summary>
    /// Caps how many keys go into one Contains query, so the list sent to the database stays
    /// bounded.
    /// </summary>
    private const int ArtikelBatchSize = 5000;
    private readonly ILogger<ArtikelService> _logger;
    private readonly IArtikelDbContextFactory _artikelDbContextFactory;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IRechtService _rechtService;

    public ArtikelServiceHelper(
        ILogger<ArtikelService> logger,
        IArtikelDbContextFactory artikelDbContextFactory,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IRechtService rechtService)
    {
        _logger = logger;
        _artikelDbContextFactory = artikelDbContextFactory;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _rechtService = rechtService;
    }

    public async Task<IEnumerable<DtoArtikel>> LoadArtikelbySchluesselAsync(List<string> schluessel)
    {
        _logger.LogTrace("{Method} ({schluessel})", nameof(LoadArtikelbySchluesselAsync), schluessel);

        // Returns early on empty input, so no rights are loaded and no mapper is built.
        if (!schluessel.Any())
        {
            return new List<DtoArtikel>();
        }

        var artikel = new List<DtoArtikel>();

        // Built once per call and shared by every group and batch below.
        IConfigurationProvider mapper = await CreateMapperAsync();

        foreach (var schluesselProBereich in schluessel.GroupBy(a => a.ShortenString(4)))
        {
            // The scope is disposed at the end of each group's iteration, so a context only lives
            // while its own batches run.
            using var scope = _artikelDbContextFactory.GetDbContext(schluesselProBereich.Key, out var artikelDbContext);
            var orderedArtikelProBereich = schluesselProBereich.OrderBy(s => s).ToList();
            // With 12000 keys in a group, j takes the values 0, 5000 and 10000, giving batches of
            // 5000, 5000 and 2000 keys.
            for (var j = 0; j <= orderedArtikelProBereich.Count(); j += ArtikelBatchSize)
            {
                var artikelProBereichBatch = orderedArtikelProBereich.Skip(j).Take(ArtikelBatchSize);
                artikel = artikel.Concat(
                        await artikelDbContext.ArtSatzA
                            .Where(a => artikelProBereichBatch.Contains(a.Schluessel))
                            .OrderBy(a => a.Schluessel)
                            .ProjectTo<DtoArtikel>(mapper)
                            .ToListAsync())
                    .ToList();
            }
        }

        // Rows from different groups and batches are only sorted within their own query, so the
        // whole list is sorted again here. DistinctBy keeps the first record for each Schluessel.
        artikel = new List<DtoArtikel>(artikel.DistinctBy(a => a.Schluessel).OrderBy(a => a.Schluessel));

        return artikel;
    }

    public async Task<IEnumerable<string>> LoadGueltigeArtikelSchluesselBySchluesselAsync(List<string> schluessel,
        string katalog, int take)
    {
        _logger.LogTrace("{Method} ({schluessel}, {katalog}, {take})", nameof(LoadGueltigeArtikelSchluesselBySchluesselAsync), schluessel, katalog, take);

        if (!schluessel.Any())
        {
            return new List<string>();
        }

        var s = new List<string>();
        // Only the group whose key equals katalog, ignoring case under the current culture, is
        // queried. Keys from other groups are dropped.
        var schluesselProKatalog = schluessel.GroupBy(a => a.ShortenString(4))
            .FirstOrDefault(x => x.Key.Equals(katalog, StringComparison.CurrentCultureIgnoreCase));

        if (schluesselProKatalog == null)
        {
            return s;
        }

        using var scope = _artikelDbContextFactory.GetDbContext(schluesselProKatalog.Key, out var artikelDbContext);
        var orderedArtikelProBereich = schluesselProKatalog.OrderBy(s => s).ToList();
        // Each batch query is also limited to take, which bounds the rows fetched per batch.
        for (var i = 0; i <= orderedArtikelProBereich.Count; i += ArtikelBatchSize)
        {
            var artikelProBereichBatch = orderedArtikelProBereich.Skip(i).Take(ArtikelBatchSize);
            s = s.Concat(await artikelDbContext.ArtSatzA.Where(a => artikelProBereichBatch.Contains(a.Schluessel))
                .OrderBy(a => a.Schluessel)
                .Select(a => a.Schluessel)
                .Take(take)
                .ToListAsync()).ToList();
        }

        // Batches cover ascending ranges of the sorted keys and each batch is ordered, so s is
        // already ascending. Taking before sorting therefore keeps the smallest keys. For example,
        // with take 3 and batches [a,b] and [c,d], the result is a, b, c.
        return s.Distinct().Take(take).OrderBy(s => s).ToList();
    }


    private async Task<IConfigurationProvider> CreateMapperAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(CreateMapperAsync));

        // First throws if either requested right is missing from the result. Each flag is true
        // only when that right's level is at least Lesen.
        var rechte =
            (await _rechtService.LoadRechteByIdsAsync(new[] { Recht.ShowArtSatzANettoPreis, Recht.ShowArtSatzABruttoPreis }))
            .ToList();
        var nettoPreiseAnzeigen = rechte.First(r => r.Recht == Recht.ShowArtSatzANettoPreis).Level >= RechtLevel.Lesen;
        var bruttoPreiseAnzeigen = rechte.First(r => r.Recht == Recht.ShowArtSatzABruttoPreis).Level >= RechtLevel.Lesen;
        
        // The two flags are passed to MapArtikel, so the projection depends on the rights held at
        // load time.
        return _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.CreateMap<Models.Artikel.Entities.ArtSatzA, DtoArtikel>().MapArtikel(bruttoPreiseAnzeigen, nettoPreiseAnzeigen);
        });
    }
}
