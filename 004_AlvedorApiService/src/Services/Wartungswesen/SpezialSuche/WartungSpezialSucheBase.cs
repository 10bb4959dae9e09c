/*
 * Runs a free-text "special search" over one maintenance entity type, either counting the hits or
 * projecting them into result DTOs. Both public entry points first call KannSuchenAsync, which
 * splits the search text into plain terms and typed filters, writes them back onto the
 * DtoSpezialsuche, and checks that every filter type is known and the caller has at least read
 * permission. BaueAbfrageAsync then relies on those stored filters. It lets the subclass build the
 * base query and ANDs on one predicate per filter from the subclass's filter dictionary.
 */
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Enums.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen.SpezialSuche;

internal abstract class WartungSpezialSucheBase<TEntity, TResult> : IWartungSpezialSucheService, IWartungSpezialSucheLocatorService where TEntity : class where TResult : DtoSpezialSucheErgebnisBase
{
	private readonly ILogger _logger;
	private readonly IAlvedorContext _ctx;
	private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
	private readonly Recht _recht;
	/// <summary>
	/// Used by SearchSpezialSucheAsync as the AutoMapper source for the result's AnlageArt;
	/// _anlageNummer does the same for AnlageNummer.
	/// </summary>
	private readonly Expression<Func<TEntity, Anlagenart>> _anlageArt;
	private readonly Expression<Func<TEntity, String>> _anlageNummer;
	protected WartungSpezialSucheBase(ILogger logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService, Recht recht, Expression<Func<TEntity, Anlagenart>> anlageArt, Expression<Func<TEntity, String>> anlageNummer)
	{
		_logger = logger;
		_ctx = ctx;
		_mapperConfigurationFactory = mapperConfigurationFactory;
		_rechtService = rechtService;
		_recht = recht;
		_anlageArt = anlageArt;
		_anlageNummer = anlageNummer;
	}

	private IRechtService _rechtService { get; }
	protected abstract String BaueAlternativerKategorieName(DtoSpezialsuche suche);
	/// <summary>
	/// The keys must match the lowercased field name plus any operator suffix, for example
	/// "baujahr&gt;=". With the default empty dictionary, any filter in the search text makes
	/// KannSuchenAsync refuse the search.
	/// </summary>
	protected virtual Task<Dictionary<String, Expression<Func<TEntity, String, Boolean>>>> GetFilterTypesAsync()
	{
		return Task.FromResult(new Dictionary<String, Expression<Func<TEntity, String, Boolean>>>());
	}
	protected virtual void CreateZusaetzlichesMapping(IMappingExpression<TEntity, TResult> mappingExpression)
	{

	}
	protected abstract LookupType[] LookupTypes { get; }
	public IEnumerable<LookupType> Type => LookupTypes;
	public async Task<IEnumerable<DtoSpezialSucheErgebnisKategorie>> CountSpezialSucheAsync(DtoSpezialsuche suche)
	{
		_logger.LogTrace("{Method} ({@suche})", nameof(CountSpezialSucheAsync), suche);
		// Refusal gives an empty result rather than an error. This covers blank text, unknown
		// filter types and missing read permission.
		if (!await KannSuchenAsync(suche))
		{
			return Array.Empty<DtoSpezialSucheErgebnisKategorie>();
		}

		var query = await BaueAbfrageAsync(suche);
		var erg = new DtoSpezialSucheErgebnisKategorie
		{
			Name = BaueAlternativerKategorieName(suche),
			Anzahl = await query.CountAsync()
		};
		return new[] { erg };
	}

	public async Task<IEnumerable<DtoSpezialSucheErgebnisBase>> SearchSpezialSucheAsync(DtoSpezialsuche suche)
	{
		_logger.LogTrace("{Method} ({@suche})", nameof(SearchSpezialSucheAsync), suche);
		if (!await KannSuchenAsync(suche))
		{
			return Array.Empty<TResult>();
		}

		// The map is built per call because it closes over the entity-specific expressions.
		// CreateZusaetzlichesMapping can only add members on top of the two fixed ones.
		var mapperConfiguration = _mapperConfigurationFactory.Create(provider =>
		{
			var expr = provider.CreateMap<TEntity, TResult>()
				.ForMember(dto => dto.AnlageArt, opt => opt.MapFrom(_anlageArt))
				.ForMember(dto => dto.AnlageNummer, opt => opt.MapFrom(_anlageNummer));
			CreateZusaetzlichesMapping(expr);
		});

		var query = await BaueAbfrageAsync(suche);
		return await query
			.ProjectTo<TResult>(mapperConfiguration)
			.ToListAsync();
	}

	/// <summary>
	/// This is not a pure check. It overwrites suche.Begriffe and suche.Filter, which
	/// BaueAbfrageAsync reads, so it must run first.
	/// </summary>
	private async Task<Boolean> KannSuchenAsync(DtoSpezialsuche suche)
	{
		if (String.IsNullOrWhiteSpace(suche.Suchbegriff))
		{
			return false;
		}

		var matches = WartungSpezialSucheBase.SuchbegriffSplit.Matches(suche.Suchbegriff);
		suche.Begriffe = matches.Where(m => m.Groups.ContainsKey("begriff") && m.Groups["begriff"].Value != String.Empty).Select(m => m.Groups["begriff"].Value).ToArray();
		// Only matches with a non-empty "feld" group become filters. The field name is lowercased
		// so filter-dictionary keys can be lowercase.
		var filterFind = matches.Where(m => m.Groups.ContainsKey("feld") && m.Groups["feld"].Value != String.Empty).Select(m => new DtoSpezialsucheFilter { Type = m.Groups["feld"].Value.ToLower(), Wert = m.Groups["wert"].Value }).ToArray();
		var filterNew = new List<DtoSpezialsucheFilter>();
		foreach (var filter in filterFind)
		{
			// The two-character operators are tested before their one-character prefixes.
			// Otherwise ">=2000" would become type "x>" with value "=2000"; in this order it
			// becomes type "x>=" with value "2000".
			if (filter.Wert.StartsWith(">="))
			{
				// A value that is only an operator, such as ">=", leaves nothing to compare and
				// the filter is silently dropped.
				if (!String.IsNullOrEmpty(filter.Wert[2..]))
				{
					filterNew.Add(new DtoSpezialsucheFilter { Type = filter.Type + ">=", Wert = filter.Wert[2..] });
				}
			}
			else if (filter.Wert.StartsWith(">"))
			{
				if (!String.IsNullOrEmpty(filter.Wert[1..]))
				{
					filterNew.Add(new DtoSpezialsucheFilter { Type = filter.Type + ">", Wert = filter.Wert[1..] });
				}
			}
			else if (filter.Wert.StartsWith("<="))
			{
				if (!String.IsNullOrEmpty(filter.Wert[2..]))
				{
					filterNew.Add(new DtoSpezialsucheFilter { Type = filter.Type + "<=", Wert = filter.Wert[2..] });
				}
			}
			else if (filter.Wert.StartsWith("<"))
			{
				if (!String.IsNullOrEmpty(filter.Wert[1..]))
				{
					filterNew.Add(new DtoSpezialsucheFilter { Type = filter.Type + "<", Wert = filter.Wert[1..] });
				}
			}
			else if (filter.Wert.StartsWith("="))
			{
				if (!String.IsNullOrEmpty(filter.Wert[1..]))
				{
					filterNew.Add(new DtoSpezialsucheFilter { Type = filter.Type + "=", Wert = filter.Wert[1..] });
				}
			}
			else
			{
				// Without an operator prefix, the filter keeps its plain lowercased field name as
				// the type.
				filterNew.Add(filter);
			}
		}

		suche.Filter = filterNew;

		var filterTypes = await GetFilterTypesAsync();
		// A single unrecognised type rejects the whole search. An empty filter list passes.
		if (suche.Filter.Any(f => !filterTypes.ContainsKey(f.Type)))
		{
			return false;
		}

		var level = await _rechtService.LoadRechtByIdAsync(_recht);
		return level.Level >= RechtLevel.Lesen;
	}

	private async Task<IQueryable<TEntity>> BaueAbfrageAsync(DtoSpezialsuche suche)
	{
		// AsExpandable lets LinqKit expand the Invoke calls below into translatable SQL.
		var query = BaueAbfrageAsync(_ctx.Set<TEntity>().AsExpandable(), suche);

		var filterTypes = await GetFilterTypesAsync();
		foreach (var group in suche.Filter.GroupBy(f => f.Type))
		{
			// Filters sharing a type are ANDed into one predicate. Two "x>" filters therefore both
			// have to hold, not either one.
			var where = group.Aggregate(PredicateBuilder.New<TEntity>(), (current, filter) =>
			{
				var ausdruck = filterTypes[filter.Type];
				var wert = filter.Wert;
				return current.And(entity => ausdruck.Invoke(entity, wert));
			});
			// Each type group adds its own Where, so groups are also combined with AND.
			query = query.Where(where);
		}

		return query;
	}

	/// <summary>
	/// The subclass applies suche.Begriffe and any fixed conditions here. The name says async, but
	/// it returns the query synchronously.
	/// </summary>
	protected abstract IQueryable<TEntity> BaueAbfrageAsync(IQueryable<TEntity> query, DtoSpezialsuche suche);
}
