/*
 * Runs a generic search over one entity type. A search string is split into free terms and field
 * filters, and the caller's right is checked. A subclass then builds a base query, which the field
 * filters narrow before it is either paged and projected to result DTOs or counted. Subclasses
 * supply the field expressions, the filter predicates keyed by field name, the sort key and the
 * base query, and hooks add mappings, a category name or a constant constructor argument.
 * SearchAsync and CountAsync both call KannSuchenAsync first, because it fills Begriffe and Filter
 * on the request, which the private BaueAbfrageAsync then reads.
 */
using System.Linq.Expressions;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

/// <summary>
/// The four expressions pick from each entity the values that every result DTO gets as number,
/// description, reference number and reference kind, and TSortKey is the type of the key results
/// are sorted on in descending order.
/// </summary>
internal abstract class VorgangSucheBase<TEntity, TResult, TSortKey>(
        Microsoft.Extensions.Logging.ILogger logger,
        IAlvedorContext alvedorContext,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IRechtService rechtService,
        Recht recht,
        Expression<Func<TEntity, string>> vorgangNummer,
        Expression<Func<TEntity, string>> vorgangBezeichnung,
        Expression<Func<TEntity, string>> bezugNummer,
        Expression<Func<TEntity, LookupType>> bezugArt)
    : IVorgangSucheService
    where TEntity : class
    where TResult : DtoVorgangSucheErgebnisBase
{
    protected IRechtService RechtService { get; } = rechtService;
    protected readonly Microsoft.Extensions.Logging.ILogger Logger = logger;
    protected readonly IAlvedorContext AlvedorContext = alvedorContext;
    protected readonly IMapperConfigurationFactory MapperConfigurationFactory = mapperConfigurationFactory;

    protected readonly Expression<Func<TEntity, string>> VorgangNummer = vorgangNummer;
    protected readonly Expression<Func<TEntity, string>> VorgangBezeichnung = vorgangBezeichnung;
    protected readonly Expression<Func<TEntity, string>> BezugNummer = bezugNummer;
    protected readonly Expression<Func<TEntity, LookupType>> BezugArt = bezugArt;
    private readonly Recht _recht = recht;

    protected abstract LookupType[] LookupTypes { get; }

    /// <summary>
    /// Keys are looked up with filter field names that KannSuchenAsync has already lowercased, and
    /// each predicate receives the entity and the raw filter value.
    /// </summary>
    protected abstract Dictionary<string, Expression<Func<TEntity, string, bool>>> FilterTypes { get; }

    /// <summary>
    /// Receives the LinqKit-expandable entity set and the request, and returns the base query
    /// before the field filters are applied.
    /// </summary>
    protected abstract Task<IQueryable<TEntity>> BaueAbfrageAsync(IQueryable<TEntity> query, DtoVorgangSucheBase suche);

    protected abstract Expression<Func<TEntity, TSortKey>> SortKriterium { get; }

    protected virtual void CreateZusaetzlichesMapping(
        global::AutoMapper.IMappingExpression<TEntity, TResult> mappingExpression,
        Bezugsziel bezugsziel,
        LookupType lookupType
    )
    {
    }

    protected virtual string? BaueAlternativerKategorieName(DtoVorgangSucheAnzahl suche) => null;

    /// <summary>
    /// When set, names a constructor parameter of TResult and the lookup type that every projected
    /// result receives as a constant for it.
    /// </summary>
    protected virtual (string, LookupType)? BaueAlternativenDtoLookupType(LookupType lookupType) => null;

    public virtual async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> SearchAsync(DtoVorgangSuche suche)
    {
        Logger.LogTrace("{Method} ({@suche})", nameof(SearchAsync), suche);
        // A rejected search yields an empty sequence, not an error.
        if (!await KannSuchenAsync(suche))
            return [];

        // A new mapping configuration is built on each call because its content depends on the
        // requested lookup type and reference target.
        var mappingConfiguration = GetMappingConfiguration(suche.LookupType, suche.Bezugsziel);
        var query = await BaueAbfrageAsync(suche);
        var sortKriterium = SortKriterium;
        // Sorting comes before Skip and Take, so Offset 40 and Count 20 return positions 41 to 60
        // in descending sort-key order.
        return await query
            .OrderByDescending(sortKriterium)
            .Skip(suche.Offset)
            .Take(suche.Count)
            .ProjectTo<TResult>(mappingConfiguration)
            .ToArrayAsync();
    }

    protected global::AutoMapper.IConfigurationProvider GetMappingConfiguration(LookupType lookupType, Bezugsziel bezugsziel)
    {
        Logger.LogTrace("{Method} ({lookupType}, {bezugsziel})", nameof(GetMappingConfiguration), lookupType, bezugsziel);
        void ConfigurationAction(global::AutoMapper.IMapperConfigurationExpression provider)
        {
            var mappingExpression = provider.CreateMap<TEntity, TResult>();
            var alternativenDtoLookupType = BaueAlternativenDtoLookupType(lookupType);
            if (alternativenDtoLookupType != null)
            {
                mappingExpression.ForCtorParam(alternativenDtoLookupType.Value.Item1, (configurationExpression) =>
                {
                    configurationExpression.MapFrom(a => alternativenDtoLookupType.Value.Item2);
                });
            }

            mappingExpression
                .ForMember(dto => dto.Vorgangsnummer, opt => opt.MapFrom(VorgangNummer))
                .ForMember(dto => dto.Vorgangsbezeichnung, opt => opt.MapFrom(VorgangBezeichnung))
                .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(BezugNummer))
                .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(BezugArt));

            CreateZusaetzlichesMapping(mappingExpression, bezugsziel, lookupType);
        }

        return MapperConfigurationFactory.Create(ConfigurationAction);
    }

    public virtual async Task<DtoVorgangSucheErgebnisKategorie?> CountAsync(DtoVorgangSucheAnzahl suche)
    {
        Logger.LogTrace("{Method} ({@suche})", nameof(CountAsync), suche);
        // An invalid or unauthorized count returns a category object without setting its name or
        // count.
        if (!await KannSuchenAsync(suche))
            return new DtoVorgangSucheErgebnisKategorie();

        var query = await BaueAbfrageAsync(suche);
        return new DtoVorgangSucheErgebnisKategorie
        {
            Name = BaueAlternativerKategorieName(suche),
            Anzahl = await query.CountAsync()
        };
    }

    IEnumerable<LookupType> IVorgangSucheService.Type => LookupTypes;
    IEnumerable<string> IVorgangSucheService.FilterType => FilterTypes.Keys.AsEnumerable();

    protected async Task<bool> KannSuchenAsync(DtoSucheBase suche)
    {
        Logger.LogTrace("{Method} ({suche}", nameof(KannSuchenAsync), suche);

        // Each match carries either a "begriff" group for a free term or "feld" and "wert" groups
        // for a field filter, and the two are separated by which group is non-empty.
        var matches = VorgangSucheBase.SuchbegriffSplit.Matches(suche.Suchbegriff);
        var begriffe =
            matches
            .Where(m => m.Groups.ContainsKey("begriff") && m.Groups["begriff"].Value != string.Empty)
            .Select(m => m.Groups["begriff"].Value).ToArray();
        var filter = matches.Where(m => m.Groups.ContainsKey("feld") && m.Groups["feld"].Value != string.Empty)
        .Select(m => new DtoVorgangSucheFilter
        {
            Type = m.Groups["feld"].Value.ToLower(),
            Wert = m.Groups["wert"].Value
        }).ToArray();

        suche.Begriffe = begriffe;
        suche.Filter = filter;

        // A single filter whose field is not a key of FilterTypes rejects the whole search.
        if (string.IsNullOrWhiteSpace(suche.Suchbegriff) || suche.Filter.Any(f => !FilterTypes.ContainsKey(f.Type)))
            return false;


        var rechtU = await RechtService.LoadRechtByIdAsync(_recht);

        // Searching needs at least read level on the right passed to the constructor.
        return rechtU.Level >= RechtLevel.Lesen;
    }

    private async Task<IQueryable<TEntity>> BaueAbfrageAsync(DtoVorgangSucheBase suche)
    {
        // AsExpandable lets LinqKit expand the Invoke calls inside the filter predicates so Entity
        // Framework can translate them.
        var query = await BaueAbfrageAsync(AlvedorContext.Set<TEntity>().AsExpandable(), suche);
        // Filters on the same field are combined with OR, and each field adds its own Where, so
        // different fields combine with AND; filters A=x, A=y and B=z give (A x OR A y) AND B z.
        foreach (var group in suche.Filter.GroupBy(f => f.Type))
        {
            // The builder starts empty, so the first Or supplies the predicate on its own.
            var predicate = PredicateBuilder.New<TEntity>();
            predicate = group.Aggregate(predicate, (p, f) => p.Or(entity => FilterTypes[group.Key].Invoke(entity, f.Wert)));
            query = query.Where(predicate);
        }

        return query;
    }
}
