/*
 * Loads incoming invoices whose bookings belong to a given project, Regie or Wartung process, for
 * the process display. Both public load methods first check the VorgangAnzeigeArtikelpruefung
 * right and return an empty result below read level. They then build the same booking filter
 * through LoadWhereCondition. The list load also builds an AutoMapper configuration from the
 * column definitions, so each column both maps its value into the DTO and can sort the query.
 * Those definitions are created once into a static field and shared by every instance of the
 * service.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Model.Values.Eingangsrechnungsbuch;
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
using Alvedor.Api.Shared.Exceptions;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige;

/// <summary>
/// Service Implementage für Ladevorgänge der Eingangsrechnungen.
/// </summary>
internal class VorgangAnzeigeEingangsrechnungService : IVorgangAnzeigeEingangsrechnungService
{
    /// <summary>
    /// Dependency Injection von <see cref="ILogger" />
    /// </summary>
    private readonly ILogger<VorgangAnzeigeEingangsrechnungService> _logger;
    /// <summary>
    /// Dependency Injection von <see cref="IRechtService" />
    /// </summary>
    private readonly IRechtService _rechtService;
    /// <summary>
    /// Dependency Injection von <see cref="IAlvedorContext" />
    /// </summary>
    private readonly IAlvedorContext _ctx;
    /// <summary>
    /// Dependency Injection von <see cref="IMapperConfigurationFactory" />
    /// </summary>
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    /// <summary>
    /// Container mit den Definitions
    /// </summary>
    private static DtoColumnDefinitionsContainerEingangsrechnung _columnDefinitions;

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="logger">Dependency Injection für <see cref="ILogger"/></param>
    /// <param name="rechtService">Dependency Injection für <see cref="IRechtService"/></param>
    /// <param name="ctx">Dependency Injection für <see cref="IAlvedorContext"/></param>
    /// <param name="mapperConfigurationFactory"><see cref="IMapperConfigurationFactory" /> to load mapper configurations for efficient queries.</param>
    public VorgangAnzeigeEingangsrechnungService(ILogger<VorgangAnzeigeEingangsrechnungService> logger,
                                                 IRechtService rechtService,
                                                 IAlvedorContext ctx,
                                                 IMapperConfigurationFactory mapperConfigurationFactory)
    {
        // Only stores the injected services; the column definitions are not set here because they
        // live in a static field built lazily by the container property.
        _logger = logger;
        _rechtService = rechtService;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
    }

    /// <summary>
    /// <see cref="IVorgangAnzeigeEingangsrechnungService.GetEingangsrechnungStatus"/>
    /// </summary>
    public IDictionary<RechnungStatus, string> GetEingangsrechnungStatus()
    {
        // Logs on trace level only, since the method takes no arguments.
        _logger.LogTrace("{Method} ()", nameof(GetEingangsrechnungStatus));

        // A new dictionary is built on each call and pairs each of the six statuses with its
        // German display text, e.g. InArbeit with "In Arbeit".
        return new Dictionary<RechnungStatus, string>()
        {
            { RechnungStatus.Angelegt, "Angelegt" },
            { RechnungStatus.Freigegeben, "Freigegeben" },
            { RechnungStatus.InArbeit, "In Arbeit" },
            { RechnungStatus.Abgeschlossen, "Abgeschlossen" },
            { RechnungStatus.Zurueckgestellt, "Zurückgestellt" },
            { RechnungStatus.Storniert, "Storniert" }
        };
    }

    /// <see cref="IVorgangAnzeigeEingangsrechnungService.RechnugColumnDefinitionsContainer"/>
    public DtoColumnDefinitionsContainerBase RechnugColumnDefinitionsContainer
    {
        get
        {
            _logger.LogTrace("{Method}", nameof(RechnugColumnDefinitionsContainer));
            // The first access builds the definitions and stores them in the static field. Later
            // accesses from any instance of this class return that same container.
            return _columnDefinitions ?? (_columnDefinitions = GetColumnDefinitions());
        }
    }
    /// <inheritdoc cref="IVorgangAnzeigeEingangsrechnungService.LoadAnzahlAsync(ErgebnisArt, string)"/>
    public async Task<int> LoadAnzahlAsync(ErgebnisArt art, string vorgangNr)
    {
        _logger.LogTrace("{Method} ({art}, {vorgangNr})", nameof(LoadAnzahlAsync), art, vorgangNr);

        //Recht prüfen
        var recht = await _rechtService.LoadRechtByIdAsync(Shared.Dto.Recht.Recht.VorgangAnzeigeArtikelpruefung);
        // A missing read right is answered with a count of 0 rather than an exception, so callers
        // cannot tell it apart from a process without invoices.
        if (recht.Level < Shared.Dto.Recht.RechtLevel.Lesen)
        {
            return 0;
        }

        // The same filter as in LoadEingangsrechnungenAsync is used, so the count equals the
        // number of rows that method can page through; an undefined art throws here.
        var filter = LoadWhereCondition(art, vorgangNr);

        // The count runs in the database; the invoice rows themselves are not loaded.
        return await _ctx.RebEinRechnung.Where(filter).CountAsync();
    }
    /// <inheritdoc cref="IVorgangAnzeigeEingangsrechnungService.LoadEingangsrechnungenAsync(DtoVorgangFilterEingangsrechnung)"/>
    public async Task<IEnumerable<DtoEingangsrechnung>> LoadEingangsrechnungenAsync(DtoVorgangFilterEingangsrechnung filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadEingangsrechnungenAsync), filter);

        //Recht prüfen
        var recht = await _rechtService.LoadRechtByIdAsync(Shared.Dto.Recht.Recht.VorgangAnzeigeArtikelpruefung);
        // Without read level the caller gets an empty list instead of an error, matching the 0
        // returned by LoadAnzahlAsync.
        if (recht.Level < Shared.Dto.Recht.RechtLevel.Lesen)
        {
            return Array.Empty<DtoEingangsrechnung>();
        }

        // The cast to the concrete container is needed to reach Definitions; it holds because the
        // property only ever returns a container built by GetColumnDefinitions.
        var columnDefinitions = ((DtoColumnDefinitionsContainerEingangsrechnung)RechnugColumnDefinitionsContainer).Definitions;
        // The mapper configuration is rebuilt on each call from the cached column definitions, so
        // adding a column there also adds it to the projection.
        var config = _mapperConfigurationFactory.Create(cfg =>
        {
            // The address mapping is registered before the column maps because the Kreditor column
            // maps an address entity into a DtoAdresse.
            cfg.MapAdresse<DtoAdresse>(false);

            var map = cfg.CreateMap<Model.Entities.Eingangsrechnungsbuch.RebEinRechnung, DtoEingangsrechnung>();
            // Each column definition adds its own member mapping from its ValueExpression to its
            // DestinationExpression onto the shared map.
            foreach (var c in columnDefinitions)
            {
                ((DtoColumnDefinitionEingangsrechnungBase)c).Map(map);
            }
        });

        // The filter's Art and VorgangNr choose the booking condition; an Art outside Projekt,
        // Regie and Wartung throws before any query is built.
        var filterInt = LoadWhereCondition(filter.Art, filter.VorgangNr);
        var query = _ctx.RebEinRechnung.Where(filterInt);

        // The sort key is typed DateTime? so invoices without an invoice date can still be
        // ordered.
        Expression<Func<Model.Entities.Eingangsrechnungsbuch.RebEinRechnung, DateTime?>> filterExpression = p => p.REDatum;

        if (filter.Sortierung == null)
        {
            // Without a requested sorting the newest invoice date comes first.
            query = query.OrderByDescending(filterExpression);
        }
        else
        {
            // A column id that matches no definition yields null and falls back to the invoice
            // date, but in ascending order, unlike the unsorted default.
            var c = (DtoColumnDefinitionEingangsrechnungBase)columnDefinitions.FirstOrDefault(c => c.ColumnId == filter.Sortierung.ColumnId);

            query = c == null
                    ? query.OrderBy(filterExpression)
                    : c.AddSorting(query, filter.Sortierung.Sortierung);
        }

        // Paging is applied after the ordering so that Offset and Count slice a stable sequence.
        // ProjectTo turns the mapping into the SQL select, and ToListAsync runs the query.
        return await query.Skip(filter.Offset)
                          .Take(filter.Count)
                          .ProjectTo<DtoEingangsrechnung>(config)
                          .ToListAsync();
    }

    /// <summary>
    /// Lädt den Where-Teil in Abhängigkeit vom geladenen Artikel.
    /// </summary>
    /// <param name="art"><see cref="ErgebnisArt"/></param>
    /// <param name="vorgangNr">Projekt-Nummer bzw. Regie-Vorgangsnummer bzw. Wartungs-Vorgangsnummer</param>
    /// <returns>Den geladenen Where-Teil</returns>
    /// <exception cref="AlvedorArgumentException">Wird geworfen, wenn die art nicht gesetzt oder unbekannt ist.</exception>
    private static Expression<Func<Model.Entities.Eingangsrechnungsbuch.RebEinRechnung, bool>> LoadWhereCondition(ErgebnisArt art, string vorgangNr)
    {
        // Each case matches an invoice when any of its bookings fits. Because && binds tighter
        // than ||, a booking whose KstKtr equals vorgangNr matches in every case, whatever its
        // Vorgang value. For example, a booking with Vorgang 3 and KstKtr equal to vorgangNr also
        // matches for Regie.
        return art switch
        {
            ErgebnisArt.Projekt => (r) => r.Buchungen.Any(b => b.Projektnummer == vorgangNr || b.KstKtr == vorgangNr),
            ErgebnisArt.Regie => (r) => r.Buchungen.Any(b => b.Vorgang == 2 && b.VorgangsNr == vorgangNr || b.KstKtr == vorgangNr),
            ErgebnisArt.Wartung => (r) => r.Buchungen.Any(b => b.Vorgang == 3 && b.VorgangsNr == vorgangNr || b.KstKtr == vorgangNr),
            _ => throw new AlvedorArgumentException($"Die Art \"{art}\" ist nicht definiert.", nameof(art)),
        };
    }

    /// <summary>
    /// Erstellt den Container mit den Spaltendefinitionen der Eingangsrechnungen.
    /// </summary>
    private DtoColumnDefinitionsContainerEingangsrechnung GetColumnDefinitions()
    {
        // Runs only when the static container is still empty, because the property stores its
        // result.
        _logger.LogTrace("{Method} ()", nameof(GetColumnDefinitions));

        // Holds seven columns. Each pairs a column id, a display name, the DTO member name as
        // Entity, the DTO target expression and the entity source expression. The nullable date,
        // the amount and the status code are cast to non-nullable types in their value
        // expressions.
        return new DtoColumnDefinitionsContainerEingangsrechnung()
        {
            Definitions =
            [
                new DtoColumnDefinitionEingangsrechnung<string>()
                {
                    // The enum value cast to int is the id that a requested sorting's ColumnId is
                    // compared against in LoadEingangsrechnungenAsync.
                    ColumnId = (int)EingangsrechnglColumnType.EingangsreNummer,
                    Name = "ER-Nummer",
                    Entity = nameof(DtoEingangsrechnung.EingangrechnungNummer),
                    DestinationExpression = d => d.EingangrechnungNummer,
                    ValueExpression = r => r.ErNummer,
                },
                new DtoColumnDefinitionEingangsrechnung<string>()
                {
                    ColumnId = (int)EingangsrechnglColumnType.Rechnungsnummer,
                    Name = "RE-Nummer",
                    Entity = nameof(DtoEingangsrechnung.RechnungNr),
                    DestinationExpression = d=> d.RechnungNr,
                    ValueExpression = r => r.RENr,
                },
                new DtoColumnDefinitionEingangsrechnung<DateTime>()
                {
                    ColumnId = (int)EingangsrechnglColumnType.Rechnungsdatum,
                    Name = "RE-Datum",
                    Entity = nameof(DtoEingangsrechnung.RechnungDatum),
                    DestinationExpression = d => d.RechnungDatum,
                    ValueExpression = r => (DateTime)r.REDatum,
                },
                new DtoColumnDefinitionEingangsrechnung<Model.Entities.Adressen.AdrAdressen, DtoAdresse>()
                {
                    ColumnId = (int)EingangsrechnglColumnType.Kreditor,
                    Name = "Kreditor",
                    Entity = nameof(DtoEingangsrechnung.Kreditor),
                    DestinationExpression = d => d.Kreditor,
                    ValueExpression = r => r.Adresse,
                },
                new DtoColumnDefinitionEingangsrechnung<string>()
                {
                    ColumnId = (int)EingangsrechnglColumnType.Betreff,
                    Name = "Betreff",
                    Entity = nameof(DtoEingangsrechnung.Betreff),
                    DestinationExpression = (d) => d.Betreff,
                    ValueExpression = (r) => r.Bezeichnung,
                },
                new DtoColumnDefinitionEingangsrechnung<decimal>()
                {
                    ColumnId = (int)EingangsrechnglColumnType.Rechnungsbetrag,
                    Name = "Brutto-Betrag",
                    Entity = nameof(DtoEingangsrechnung.Brutto),
                    DestinationExpression = d => d.Brutto,
                    ValueExpression = r => (decimal)r.Brutto,
                },
                new DtoColumnDefinitionEingangsrechnung<RechnungStatus>()
                {
                    ColumnId = (int)EingangsrechnglColumnType.Status,
                    Name = "Status",
                    Entity = nameof(DtoEingangsrechnung.Status),
                    DestinationExpression = d => d.Status,
                    ValueExpression = r => (RechnungStatus)r.Rechnungsstatus,
                },
            ]
        };
    }
}
