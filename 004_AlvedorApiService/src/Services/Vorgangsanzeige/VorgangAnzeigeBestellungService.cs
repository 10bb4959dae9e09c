/*
 * Serves the order rows of one process for a process view. Each public query first loads the
 * caller's right on Recht.IstTrag and returns an empty result or zero if its level is below
 * Leserecht. Orders are narrowed by process number and by an order kind derived from ErgebnisArt.
 * One set of column definitions, built once and cached in a static field, drives both the
 * AutoMapper projection to DtoBestellung and the optional sorting of the list query, which is then
 * paged by Offset and Count.
 */
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Values.Bestelldaten;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige;

internal class VorgangAnzeigeBestellungService(
    ILogger<VorgangAnzeigeBestellungService> logger,
    IAlvedorContext ctx,
    IRechtService rechtService,
    IMapperConfigurationFactory mapperConfigurationFactory)
    : IVorgangAnzeigeBestellungService
{
    private readonly ILogger<VorgangAnzeigeBestellungService> _logger = logger;
    private readonly IAlvedorContext _ctx = ctx;
    private readonly IRechtService _rechtService = rechtService;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory = mapperConfigurationFactory;

    /// <summary>
    /// Builds a new dictionary on every call with nine entries, one display label per progress
    /// state.
    /// </summary>
    public IDictionary<BestellFortschritt, string> GetBestellFortschrittStatus()
    {
        _logger.LogTrace("{Method} ()", nameof(GetBestellFortschrittStatus));

        return new Dictionary<BestellFortschritt, string>
        {
            {BestellFortschritt.Angelegt, "angelegt"},
            {BestellFortschritt.Erfasst, "erfasst"},
            {BestellFortschritt.Gedruckt, "gedruckt"},
            {BestellFortschritt.Teillieferung, "teilgeliefert"},
            {BestellFortschritt.LieferungErfolgt, "geliefert"},
            {BestellFortschritt.ZuvielGeliefert, "zu viel geliefert"},
            {BestellFortschritt.RechnungTeilgeprueft, "Rechnung teilgeprüft"},
            {BestellFortschritt.Abgeschlossen, "abgeschlossen"},
            {BestellFortschritt.Storniert, "storniert"}
        };
    }

    public async Task<IEnumerable<string>> ValidateAsync(IEnumerable<string> bestellNummern)
    {
        _logger.LogTrace("{Method} ({bestellNummern})", nameof(ValidateAsync), bestellNummern);

        // The right check runs before any database access, so callers without read access get an
        // empty list even for numbers that exist.
        var recht = await _rechtService.LoadRechtByIdAsync(Recht.IstTrag);
        if (recht.Level < RechtLevel.Leserecht) return Array.Empty<string>();

        // Only numbers that match an existing order come back. Input numbers with no order are
        // dropped silently, and the output follows the database rows, not the order or duplicates
        // of the input.
        return await (await GetDefaultQueryAsync(bestellNummern))
            .Select(r => r.BestellNr)
            .ToListAsync();
    }

    public async Task<int> LoadAnzahlAsync(ErgebnisArt art, string vorgangNr)
    {
        _logger.LogTrace("{Method} ({art}, {vorgangNr})", nameof(LoadAnzahlAsync), art, vorgangNr);

        // The right is checked before GetBestellArt, so a caller without read access gets 0 even
        // for an ErgebnisArt that would otherwise throw.
        var recht = await _rechtService.LoadRechtByIdAsync(Recht.IstTrag);

        if (recht.Level < RechtLevel.Leserecht) return 0;

        var bestellArt = GetBestellArt(art);

        return await _ctx.Bestellung.Where(b => b.VorgangsNr == vorgangNr)
            .Where(b => b.BestellArt == bestellArt)
            .CountAsync();
    }

    /// <summary>
    /// Wraps an unexecuted query in a completed task. The query runs only when the caller
    /// enumerates it, and EF Core turns the Contains over the captured sequence into an IN list.
    /// </summary>
    private Task<IQueryable<Bestellung>> GetDefaultQueryAsync(IEnumerable<string> bestellNummern)
    {
        _logger.LogTrace("{Method} ({bestellNummern})", nameof(GetDefaultQueryAsync), bestellNummern);

        return Task.FromResult(_ctx.Bestellung.Where(r => bestellNummern.Contains(r.BestellNr)));
    }

    private BestellArt GetBestellArt(ErgebnisArt art)
    {
        _logger.LogTrace("{Method} ({art})", nameof(GetBestellArt), art);

        // For example, ErgebnisArt.Wartung yields BestellArt.Wartungsauftrag. Any value other than
        // the three listed throws AlvedorArgumentException naming the parameter.
        return art switch
        {
            ErgebnisArt.Projekt => BestellArt.Projekt,
            ErgebnisArt.Regie => BestellArt.Regie,
            ErgebnisArt.Wartung => BestellArt.Wartungsauftrag,
            _ => throw new AlvedorArgumentException($"Die Art \"{art}\" ist nicht definiert.", nameof(art))
        };
    }

    public DtoColumnDefinitionsContainerBase BestellungColumnDefinitionsContainer
    {
        get
        {
            _logger.LogTrace("{Method}", nameof(BestellungColumnDefinitionsContainer));

            // The container is built on first access and stored in a static field, so every
            // instance of this service reuses the same definitions afterwards.
            return _columnDefinitions ??= GetColumnDefinitions();
        }
    }

    public async Task<IEnumerable<DtoBestellung>> LoadBestellungenAsync(DtoVorgangFilterBestellung filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadBestellungenAsync), filter);

        var recht = await _rechtService.LoadRechtByIdAsync(Recht.IstTrag);

        if (recht.Level < RechtLevel.Leserecht) return Array.Empty<DtoBestellung>();

        // The cast holds because the cached container always comes from GetColumnDefinitions. The
        // list is also used below to look up the sort column.
        var columnDefinitions = ((DtoColumnDefinitionsContainerBestellung)BestellungColumnDefinitionsContainer)
            .Definitions.ToList<DtoColumBase>();

        // A new mapping configuration is created on every call from the full set of column
        // definitions.
        var configuration = CreateMapper(columnDefinitions);

        var bestellArt = GetBestellArt(filter.Art);

        var query = _ctx.Bestellung
            .Where(b => b.VorgangsNr == filter.VorgangNr)
            .Where(b => b.BestellArt == bestellArt);

        Expression<Func<Bestellung, DateTime?>> defaultSort = p => p.BestellungGedruckt;
        // With no sort given, the newest print date comes first.
        if (filter.Sortierung is null)
            query = query.OrderByDescending(defaultSort);
        else
        {
            var columnDefinition = (DtoColumnDefinitionBestellungBase?)columnDefinitions
                .FirstOrDefault(c => c.ColumnId == filter.Sortierung.ColumnId);
            // An unknown ColumnId falls back to ascending print date, the opposite direction of
            // the no-sort case. A known ColumnId, for example 5, lets that definition add its own
            // ordering on the computed order value.
            query = columnDefinition is null
                ? query.OrderBy(defaultSort)
                : columnDefinition.AddSorting(query, filter.Sortierung.Sortierung);
        }

        // Skip and Take are applied after ordering, so each page is a slice of the chosen order.
        // ProjectTo turns the configured mappings into the SQL select, so entities are not loaded
        // in full.
        return await query.Skip(filter.Offset).Take(filter.Count).ProjectTo<DtoBestellung>(configuration).ToListAsync();
    }

    /// <summary>
    /// Registers the address mapping first, so the Lieferant column's AdrAdressen to DtoAdresse
    /// member can be projected. Each definition then adds its own member mapping to the single
    /// Bestellung to DtoBestellung map. The cast throws if a definition is not a
    /// DtoColumnDefinitionBestellungBase.
    /// </summary>
    internal IConfigurationProvider CreateMapper(IEnumerable<DtoColumBase> columnDefinitions)
    {
        return _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapAdresse<DtoAdresse>(false);
            var mapping = cfg.CreateMap<Bestellung, DtoBestellung>();
            foreach (var columnDefinition in columnDefinitions)
                ((DtoColumnDefinitionBestellungBase)columnDefinition).Map(mapping);
        });
    }

    private DtoColumnDefinitionsContainerBestellung GetColumnDefinitions()
    {
        _logger.LogTrace("{Method} ()", nameof(GetColumnDefinitions));

        var container = new DtoColumnDefinitionsContainerBestellung
        {
            Definitions = new DtoColumnDefinitionBestellungBase[]
            {
                new DtoColumnDefinitionBestellung<string>
                {
                    // ColumnId is the key matched against filter.Sortierung.ColumnId. In column 5
                    // the order value sums NNettoEP times BestMenge divided by PreisEH over the
                    // positions. A missing PreisEH counts as 1, and a null sum, as with no
                    // positions, becomes 0. For example, NNettoEP 20, BestMenge 3 and PreisEH 100
                    // give 0.6.
                    ColumnId = 1,
                    Name = "Bestellnummer",
                    Entity = "BestellNr",
                    DestinationExpression = d => d.BestellNr,
                    ValueExpression = r => r.BestellNr
                },
                new DtoColumnDefinitionBestellung<DateTime?>
                {
                    ColumnId = 2,
                    Name = "gedruck am",
                    Entity = "DruckDatum",
                    DestinationExpression = d => d.DruckDatum,
                    ValueExpression = r => r.BestellungGedruckt
                },
                new DtoColumnDefinitionBestellung<AdrAdressen, DtoAdresse>
                {
                    ColumnId = 3,
                    Name = "Lieferant",
                    Entity = "Lieferant",
                    DestinationExpression = d => d.Lieferant,
                    ValueExpression = r => r.BestellAdresse
                },
                new DtoColumnDefinitionBestellung<string>
                {
                    ColumnId = 4,
                    Name = "Betreff",
                    Entity = "Betreff",
                    DestinationExpression = d => d.Betreff,
                    ValueExpression = r => r.Bezeichnung
                },
                new DtoColumnDefinitionBestellung<decimal>
                {
                    ColumnId = 5,
                    Name = "Bestellwert",
                    Entity = "Bestellwert",
                    DestinationExpression = d => d.Bestellwert,
                    ValueExpression = r =>
                        r.Positionen.Sum(p => p.NNettoEP * (decimal)p.BestMenge / (p.PreisEH ?? (decimal)1)) ??
                        (decimal)0
                },
                new DtoColumnDefinitionBestellung<string>
                {
                    ColumnId = 6,
                    Name = "Lieferart",
                    Entity = "Lieferart",
                    DestinationExpression = d => d.Lieferart,
                    ValueExpression = r => r.LieferArt
                },
                new DtoColumnDefinitionBestellung<BestellFortschritt?>
                {
                    ColumnId = 7,
                    Name = "Status",
                    Entity = "Status",
                    DestinationExpression = d => d.Status,
                    ValueExpression = r => r.BestellFortschritt
                },
                new DtoColumnDefinitionBestellung<DateTime?>
                {
                    ColumnId = 8,
                    Name = "Liefertermin",
                    Entity = "Liefertermin",
                    DestinationExpression = d => d.Liefertermin,
                    ValueExpression = r => r.LieferTermin
                },
                new DtoColumnDefinitionBestellung<DateTime?>
                {
                    ColumnId = 9,
                    Name = "Liefertermin (bestätigt)",
                    Entity = "LieferterminBestaetigt",
                    DestinationExpression = d => d.LieferterminBestaetigt,
                    ValueExpression = r => r.LieferTerminBestaetigt
                }
            }
        };

        // The same instance is kept in _columnDefinitions by the property getter and reused by
        // every later list query.
        return container;
    }

    /// <summary>
    /// Static, so the cache is shared across all instances of the service for the life of the
    /// process.
    /// </summary>
    private static DtoColumnDefinitionsContainerBestellung? _columnDefinitions;
}
