/*
 * Implements the same maintenance search interface against a different set of tables: jobs come
 * from `RegieWartung` and contracts from `WartungVertraege`, each filtered by substring, sorted
 * descending and capped at ten in the database. The plant search is different. It runs three
 * capped queries, one after another, on the plain, group and frame plant tables. It then merges
 * the lists in memory and re-sorts them by the DTO's `Vorgangsnummer` before taking ten again. All
 * queries share the injected context. Mapping to the result DTO uses the AutoMapper configuration
 * that the caller passes in.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv;

internal class ArchivWartungServiceV2(ILogger<ArchivService> logger, IAlvedorContext ctx) : IArchivWartungService
{
    private readonly ILogger<ArchivService> _logger = logger;
    private readonly IAlvedorContext _ctx = ctx;

    #region Methods

    /// <summary>
    /// Limit used per database query and again for the merged plant results.
    /// </summary>
    private const int AnzahlSuchergebnisse = 10;

    public async Task<IEnumerable<DtoSearchResultArchivVorgang>> SearchWartungVorgaengeAsync(string searchTerm, IConfigurationProvider mapper)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchWartungVorgaengeAsync), searchTerm);

        // Jobs are matched on `ProjNr`; the descending order on this string column is lexical.
        var dtos = await _ctx.RegieWartung
            .Where(a => a.ProjNr.Contains(searchTerm))
            .OrderByDescending(a => a.ProjNr)
            .Take(AnzahlSuchergebnisse)
            .ProjectTo<DtoSearchResultArchivVorgang>(mapper)
            .ToListAsync();

        return dtos;
    }

    public async Task<IEnumerable<DtoSearchResultArchivVorgang>> SearchWartungVertraegeAsync(string searchTerm, IConfigurationProvider mapper)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchWartungVertraegeAsync), searchTerm);

        var dtos = await _ctx.WartungVertraege
            .Where(a => a.VertragsNr.Contains(searchTerm))
            .OrderByDescending(a => a.VertragsNr)
            .Take(AnzahlSuchergebnisse)
            .ProjectTo<DtoSearchResultArchivVorgang>(mapper)
            .ToListAsync();

        return dtos;
    }

    public async Task<IEnumerable<DtoSearchResultArchivVorgang>> SearchWartungAnlagenAsync(string searchTerm, IConfigurationProvider mapper)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchWartungAnlagenAsync), searchTerm);

        // Each of the three plant queries fetches up to ten rows. The awaits run in sequence on
        // the same context, so up to thirty rows can be loaded.
        var anlagen = await _ctx.WartungAnlagen
            .Where(a => a.AnlagenNr.Contains(searchTerm))
            .OrderByDescending(a => a.AnlagenNr)
            .Take(AnzahlSuchergebnisse)
            .ProjectTo<DtoSearchResultArchivVorgang>(mapper)
            .ToListAsync();

        var gruppenanlagen = await _ctx.WartungGruppenanlagen
            .Where(a => a.AnlagenNr.Contains(searchTerm))
            .OrderByDescending(a => a.AnlagenNr)
            .Take(AnzahlSuchergebnisse)
            .ProjectTo<DtoSearchResultArchivVorgang>(mapper)
            .ToListAsync();

        var rahmenanlage = await _ctx.WartungRahmenanlagen
            .Where(a => a.AnlagenNr.Contains(searchTerm))
            .OrderByDescending(a => a.AnlagenNr)
            .Take(AnzahlSuchergebnisse)
            .ProjectTo<DtoSearchResultArchivVorgang>(mapper)
            .ToListAsync();

        // The merge happens in memory over the three loaded lists. It sorts ascending by
        // `Vorgangsnummer` and keeps ten. For example, with 10 + 4 + 0 hits, the 14 rows are
        // sorted and the lowest ten numbers are returned. The returned sequence is deferred
        // LINQ-to-objects over those lists and does not query the database again.
        var dtos = anlagen.Concat(gruppenanlagen).Concat(rahmenanlage)
            .OrderBy(a => a.Vorgangsnummer)
            .Take(AnzahlSuchergebnisse);

        return dtos;
    }
    #endregion
}
