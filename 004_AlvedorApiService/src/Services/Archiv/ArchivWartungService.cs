/*
 * Searches three maintenance tables for records whose number contains the search term and returns
 * at most ten matches per search, shaped into search-result DTOs by the AutoMapper configuration
 * the caller passes in. Each method logs the term at trace level, filters on a substring match,
 * and sorts the number column in descending order. It limits the rows before `ProjectTo`, so the
 * database does the mapping and returns only the capped result. The injected context is the only
 * shared state; the methods do not depend on each other or on call order.
 */
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv;

internal class ArchivWartungService(ILogger<ArchivWartungService> logger, IAlvedorContext ctx) : IArchivWartungService
{
    private readonly ILogger<ArchivWartungService> _logger = logger;
    private readonly IAlvedorContext _ctx = ctx;

    #region Methods

    /// <summary>
    /// Cap on the number of rows each search returns. It is applied in the query, so at most this
    /// many rows are fetched.
    /// </summary>
    private const int AnzahlSuchergebnisse = 10;

    public async Task<IEnumerable<DtoSearchResultArchivVorgang>> SearchWartungVorgaengeAsync(string searchTerm, IConfigurationProvider mapper)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchWartungVorgaengeAsync), searchTerm);

        // EF Core translates `Contains` into a SQL substring test on `AuftragsNr`. The descending
        // sort on a string column is lexical: "A-900" comes before "A-1000" because '9' sorts
        // after '1'.
        var dtos = await _ctx.WartAuftraege
            .Where(a => a.AuftragsNr.Contains(searchTerm))
            .OrderByDescending(a => a.AuftragsNr)
            .Take(AnzahlSuchergebnisse)
            .ProjectTo<DtoSearchResultArchivVorgang>(mapper)
            .ToListAsync();

        return dtos;
    }

    public async Task<IEnumerable<DtoSearchResultArchivVorgang>> SearchWartungVertraegeAsync(string searchTerm, IConfigurationProvider mapper)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchWartungVertraegeAsync), searchTerm);

        // Same pattern as the job search, matched and ordered on the contract `Nummer`.
        var dtos = await _ctx.WartVertraege
            .Where(a => a.Nummer.Contains(searchTerm))
            .OrderByDescending(a => a.Nummer)
            .Take(AnzahlSuchergebnisse)
            .ProjectTo<DtoSearchResultArchivVorgang>(mapper)
            .ToListAsync();

        return dtos;
    }

    public async Task<IEnumerable<DtoSearchResultArchivVorgang>> SearchWartungAnlagenAsync(string searchTerm, IConfigurationProvider mapper)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchWartungAnlagenAsync), searchTerm);

        // Same pattern again, matched and ordered on `AnlagenNr`.
        var dtos = await _ctx.WartAnlagen
            .Where(a => a.AnlagenNr.Contains(searchTerm))
            .OrderByDescending(a => a.AnlagenNr)
            .Take(AnzahlSuchergebnisse)
            .ProjectTo<DtoSearchResultArchivVorgang>(mapper)
            .ToListAsync();

        return dtos;
    }
    #endregion
}
