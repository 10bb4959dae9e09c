/*
 * Runs an address search for case lookup against an Elasticsearch index: the raw query is split
 * into free terms and field filters, checked against access rights and the allowed filter types,
 * and then sent to the index. CountAsync returns only the hit total, while SearchAsync loads the
 * matching address rows from the database and orders them by index score. Both methods call
 * KannSuchenAsync first, which writes Begriffe and Filter onto the passed search object; the
 * search parameters built afterwards read those values. Any failure from the search call is
 * rethrown as AlvedorInvalidOperationException with the original as inner exception.
 */
using System.Text.RegularExpressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;
using Alvedor.ElasticSearch.Library.Model.Dto.Suchergebnis;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Alvedor.ElasticSearch.Library.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

internal class VorgangSucheAdresseElasticSearchService : IVorgangSucheService
{
    private readonly ILogger<VorgangSucheAdresseElasticSearchService> _logger;
    private readonly IVorgangSucheAdresseHelperService _vorgangSucheAdresseHelper;
    private readonly IRechtService _rechtService;
    private readonly IElasticSearchServiceFactory _elasticSearchServiceFactory;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IAlvedorContext _ctx;

    public VorgangSucheAdresseElasticSearchService(ILogger<VorgangSucheAdresseElasticSearchService> logger,
        IVorgangSucheAdresseHelperService vorgangSucheAdresseHelper, IRechtService rechtService,
        IElasticSearchServiceFactory elasticSearchServiceFactory,
        IMapperConfigurationFactory mapperConfigurationFactory, IAlvedorContext ctx)
    {
        _logger = logger;
        _vorgangSucheAdresseHelper = vorgangSucheAdresseHelper;
        _rechtService = rechtService;
        _elasticSearchServiceFactory = elasticSearchServiceFactory;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _ctx = ctx;
    }

    public IEnumerable<LookupType> Type => _vorgangSucheAdresseHelper.Type;

    /// <summary>
    /// Exposes the keys of the same FilterTypes dictionary that KannSuchenAsync uses to reject
    /// unknown filter fields.
    /// </summary>
    public IEnumerable<string> FilterType => _vorgangSucheAdresseHelper.FilterTypes.Keys.AsEnumerable();

    public async Task<DtoVorgangSucheErgebnisKategorie> CountAsync(DtoVorgangSucheAnzahl suche)
    {
        _logger.LogTrace("{Method} ({@suche})", nameof(CountAsync), suche);
        // A refused search yields a category with default values, so the count is zero, rather
        // than an error; restricted address access still throws inside KannSuchenAsync.
        if (!(await KannSuchenAsync(suche)))
        {
            return new DtoVorgangSucheErgebnisKategorie();
        }

        ISearchService searchService = await _elasticSearchServiceFactory.CreateSearchServiceAsync();

        // Terms are rejoined with single spaces, and Einschraenkung stays unset when no filter was
        // parsed.
        DtoSearchParameterAdresse searchParameters = new DtoSearchParameterAdresse
        {
            Suchbegriff = String.Join(" ", suche.Begriffe)
        };
        if (suche.Filter.Any())
        {
            searchParameters.Einschraenkung = new DtoAdresseCondition
            {
                Filters = suche.Filter.Select((f) => new DtoConditionFilter
                {
                    Typ = f.Type,
                    Value = f.Wert
                })
            };
        }

        try
        {
            var result = await searchService.SearchAsync<DtoAdresse, AdressenFelder, DtoAdresseCondition>(searchParameters);
            return new DtoVorgangSucheErgebnisKategorie
            {
                Name = null!,
                Anzahl = (Int32)result.Total,
            };
        }
        catch (Exception e)
        {
            throw new AlvedorInvalidOperationException(e.Message, e);
        }
    }
    
    public async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> SearchAsync(DtoVorgangSuche suche)
    {
        _logger.LogTrace("{Method} ({@suche})", nameof(SearchAsync), suche);
        if (!(await KannSuchenAsync(suche)))
        {
            return Array.Empty<DtoVorgangSucheErgebnisAdresse>();
        }

        ISearchService searchService = await _elasticSearchServiceFactory.CreateSearchServiceAsync();
        // Unlike CountAsync, paging is passed to the index here, so only the requested window of
        // hits is scored and returned.
        DtoSearchParameterAdresse searchParameters = new DtoSearchParameterAdresse
        {
            Suchbegriff = String.Join(" ", suche.Begriffe),
            Offset = suche.Offset,
            Count = suche.Count
        };
        if (suche.Filter.Any())
        {
            searchParameters.Einschraenkung = new DtoAdresseCondition
            {
                Filters = suche.Filter.Select((f) => new DtoConditionFilter
                {
                    Typ = f.Type,
                    Value = f.Wert
                })
            };
        }

        DtoSuchergebnisContainer<DtoAdresse> results;
        try
        {
            results = await searchService.SearchAsync<DtoAdresse, AdressenFelder, DtoAdresseCondition>(searchParameters);
        }
        catch (Exception e)
        {
            throw new AlvedorInvalidOperationException(e.Message, e);
        }

        // A zero total returns before the mapping is built and before any database query is made.
        if (results.Total == 0)
        {
            return Array.Empty<DtoVorgangSucheErgebnisAdresse>();
        }

        // Maps each hit's AdrNrGes to its score for ordering later; ToDictionary throws
        // ArgumentException if two hits share the same AdrNrGes.
        var sortingDirectory = results.Treffer.ToDictionary((t) => t.Ergebnis.AdrNrGes, (t) => t.Score);
        // The mapping is created on every call because its extra members depend on
        // suche.Bezugsziel; Vorgangsnummer and Bezugsnummer both carry AdrNrGes.
        var converter = _mapperConfigurationFactory.Create((provider) =>
        {
            var expression = provider.CreateMap<AdrAdressen, DtoVorgangSucheErgebnisAdresse>()
                .ForMember((dto => dto.Vorgangsnummer), (opt) => opt.MapFrom(a => a.AdrNrGes))
                .ForMember((dto => dto.Vorgangsbezeichnung), (opt) => opt.MapFrom(a => a.Name))
                .ForMember((dto => dto.Bezugsnummer), (opt) => opt.MapFrom(a => a.AdrNrGes))
                .ForMember((dto => dto.Bezugsart), (opt) => opt.MapFrom<LookupType>(_ => LookupType.Adresse));
            _vorgangSucheAdresseHelper.CreateZusaetzlichesMapping(expression, suche.Bezugsziel);
        });

        // Only rows whose AdrNrGes appears among the hits are loaded, and rows missing from the
        // database simply drop out. Ordering happens in memory after ToListAsync, keyed through
        // Vorgangsnummer, which holds AdrNrGes. For example, hits A with score 2.5 and B with
        // score 7.1 come back as B, then A.
        return (await _ctx.AdrAdressen
            .Where(a => sortingDirectory.Keys.Contains(a.AdrNrGes))
            .ProjectTo<DtoVorgangSucheErgebnisAdresse>(converter)
            .ToListAsync())
            .OrderByDescending(a => sortingDirectory[a.Vorgangsnummer]);
    }

    private async Task<Boolean> KannSuchenAsync(DtoVorgangSucheBase suche)
    {
        _logger.LogTrace("{Method} ({@suche})", nameof(KannSuchenAsync), suche);
        var beschraenkung = await _rechtService.ErzeugeBeschraenkterAdresszugriffAsync();
        if (beschraenkung != null)
        {
            throw new AlvedorInvalidOperationException(
                "Die Elastic-Search-Suche kann nur ohne `beschränkten Adresszugriff` verwendet werden.");
        }

        // Each regex match can add a term from the "begriff" group, a filter from "feld" and
        // "wert", or both; empty groups are skipped.
        MatchCollection matches = VorgangSucheBase.SuchbegriffSplit.Matches(suche.Suchbegriff);
        var begriffe = matches.Where(m => m.Groups.ContainsKey("begriff") && m.Groups["begriff"].Value != String.Empty)
            .Select((m) => m.Groups["begriff"].Value).ToArray();
        var filter = matches.Where(m => m.Groups.ContainsKey("feld") && m.Groups["feld"].Value != String.Empty)
            .Select((m) => new DtoVorgangSucheFilter
            {
                Type = m.Groups["feld"].Value.ToLower(),
                Wert = m.Groups["wert"].Value
            }).ToArray();
        // These values are written before validation, so the caller's object is updated even when
        // false is returned.
        suche.Begriffe = begriffe;
        suche.Filter = filter;

        // A blank query or any filter field not in FilterTypes refuses the whole search, not just
        // that filter.
        if (String.IsNullOrWhiteSpace(suche.Suchbegriff) ||
            suche.Filter.Any((f) => !_vorgangSucheAdresseHelper.FilterTypes.ContainsKey(f.Type)))
        {
            return false;
        }

        // The rights lookup comes after the cheaper parsing checks; any level below Lesen on
        // Adressverwaltung refuses the search.
        var recht = await _rechtService.LoadRechtByIdAsync(Recht.Adressverwaltung);
        if (recht.Level < RechtLevel.Lesen)
        {
            return false;
        }

        return true;
    }
}
