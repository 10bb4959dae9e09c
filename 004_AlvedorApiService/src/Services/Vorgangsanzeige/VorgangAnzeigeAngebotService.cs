/*
 * Counts and lists the offers (Angebot rows) that belong to one process number and one process
 * kind, and returns the list sorted, paged and projected into DtoAngebot. Both paths first check
 * the offer-access right and return 0 or an empty list when the level is below Lesen. They then
 * narrow the query by the address restrictions supplied by the rights service. The column
 * definitions are built once and kept in a static field; each one adds its member mapping to the
 * AutoMapper configuration and can supply the sort order for its column. GetVorgangsart converts
 * the requested result kind into the stored kind and throws for any other kind.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Values;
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige
{
    /// <inheritdoc cref="IVorgangAnzeigeAngebotService"/>
    internal class VorgangAnzeigeAngebotService : IVorgangAnzeigeAngebotService
    {
        private readonly ILogger<VorgangAnzeigeAngebotService> _logger;
        private readonly IRechtService _rechtService;
        private readonly IAlvedorContext _ctx;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;

        /// <summary>
        /// Shared by all instances of the service; it stays null until the
        /// AngebotColumnDefinitionsContainer getter first runs and then keeps the built container
        /// for the lifetime of the process.
        /// </summary>
        private static DtoColumnDefinitionsContainerAngebot _columnDefinitions;

        public VorgangAnzeigeAngebotService(
            ILogger<VorgangAnzeigeAngebotService> logger,
            IRechtService rechtService,
            IAlvedorContext ctx,
            IMapperConfigurationFactory mapperConfigurationFactory)
        {
            _logger = logger;
            _rechtService = rechtService;
            _ctx = ctx;
            _mapperConfigurationFactory = mapperConfigurationFactory;
        }

        /// <summary>
        /// Applies the same right check, kind filter and address restrictions as LoadAngeboteAsync,
        /// but without sorting or paging. A result of 0 can therefore mean either no offers or an
        /// insufficient right.
        /// </summary>
        public async Task<int> LoadAnzahlAsync(
            ErgebnisArt art,
            string vorgangNr)
        {
            _logger.LogTrace("{Method} ({art}, {vorgangNr})", nameof(LoadAnzahlAsync), art, vorgangNr);

            var recht = await _rechtService.LoadRechtByIdAsync(Recht.Angebot_Aufruf);
            // Any level that is ordered below Lesen returns 0 before the offer table is queried.
            if (recht.Level < RechtLevel.Lesen)
            {
                return 0;
            }

            // Throws AlvedorArgumentException for kinds other than Projekt, Regie and Wartung,
            // before any query is built.
            var vorgangsart = GetVorgangsart(art);

            // The two enums are compared through their int values, so a HauptvorgangArt value
            // matches only the AngArt value with the same number.
            var query = _ctx.Angebot
                .Where(a => a.ProjektNr == vorgangNr)
                .Where(a => (int)a.AngArt == (int)vorgangsart);

            // A null result means no restriction. Otherwise each expression becomes one more
            // Where, so all of them must hold: two restrictions give query.Where(r1).Where(r2).
            var adressbeschraenkung = await _rechtService.ErzeugeBeschraenkterAngebotAdresszugriffAsync();
            if (adressbeschraenkung != null)
            {
                query = adressbeschraenkung.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
            }

            // The query is sent to the database only here.
            var count = await query.CountAsync();

            return count;
        }

        private static HauptvorgangArt GetVorgangsart(ErgebnisArt art)
        {
            return art switch
            {
                ErgebnisArt.Projekt => HauptvorgangArt.Projekt,
                ErgebnisArt.Regie => HauptvorgangArt.Regie,
                ErgebnisArt.Wartung => HauptvorgangArt.Wartung,
                _ => throw new AlvedorArgumentException($"Die Art \"{art}\" ist nicht definiert.", nameof(art))
            };
        }

        /// <inheritdoc />
        public DtoColumnDefinitionsContainerBase AngebotColumnDefinitionsContainer
        {
            get
            {
                _logger.LogTrace("{Method}", nameof(AngebotColumnDefinitionsContainer));

                // The first call builds the definitions, and every later call on any instance
                // returns the cached container.
                return _columnDefinitions ?? (_columnDefinitions = GetColumnDefinitions());
            }
        }

        /// <inheritdoc />
        public async Task<IEnumerable<DtoAngebot>> LoadAngeboteAsync(DtoVorgangFilterAngebot filter)
        {
            _logger.LogTrace("{Method} ({filter})", nameof(LoadAngeboteAsync), filter);

            var recht = await _rechtService.LoadRechtByIdAsync(Recht.Angebot_Aufruf);
            if (recht.Level < RechtLevel.Lesen)
            {
                return Enumerable.Empty<DtoAngebot>();
            }

            // This cast holds because the getter only ever stores a
            // DtoColumnDefinitionsContainerAngebot.
            var columnDefinitions = ((DtoColumnDefinitionsContainerAngebot)AngebotColumnDefinitionsContainer).Definitions;

            // A new configuration is created on every call. The address mapping is registered
            // first, then each column definition adds its destination/value pair to the Angebot to
            // DtoAngebot map through Map(exp).
            var mapper = _mapperConfigurationFactory.Create(cfg => {
                cfg.MapAdresse<DtoAdresse>();

                var exp = cfg.CreateMap<Angebot, DtoAngebot>();
                foreach (var c in columnDefinitions)
                {
                    ((DtoColumnDefinitionAngebotBase)c).Map(exp);
                }
            });

            // An unsupported filter.Art throws here, after the mapper is built but before any
            // query runs.
            var vorgangsart = GetVorgangsart(filter.Art);

            var query = _ctx.Angebot
                .Where(a => a.ProjektNr == filter.VorgangNr)
                .Where(a => (int)a.AngArt == (int)vorgangsart);

            var adressbeschraenkung = await _rechtService.ErzeugeBeschraenkterAngebotAdresszugriffAsync();
            if (adressbeschraenkung != null)
            {
                query = adressbeschraenkung.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
            }

            // Newest first is the default when no sort is requested.
            Expression<Func<Angebot, DateTime?>> defaultSortierung = p => p.Erstellungsdatum;
            if (filter.Sortierung == null)
            {
                query = query.OrderByDescending(defaultSortierung);
            }
            else
            {
                // A ColumnId that has no definition falls back to ascending creation date, which
                // differs from the descending default used when Sortierung is null. For example,
                // ColumnId 9 gives oldest first.
                var sortierung = (DtoColumnDefinitionAngebotBase)columnDefinitions.FirstOrDefault(c => c.ColumnId == filter.Sortierung.ColumnId);

                query = sortierung == null
                    ? query.OrderBy(defaultSortierung)
                    : sortierung.AddSorting(query, filter.Sortierung.Sortierung);
            }

            // Paging is applied after ordering, so Offset 20 and Count 10 return rows 21 to 30 in
            // the chosen order. ProjectTo turns the mapping into the database select, so only
            // mapped members are fetched.
            var result = await query
                .Skip(filter.Offset)
                .Take(filter.Count)
                .ProjectTo<DtoAngebot>(mapper)
                .ToListAsync();

            return result;
        }

        /// <summary>
        /// Builds seven column definitions with ids 1 to 7. Each one pairs a DtoAngebot member
        /// (DestinationExpression) with the Angebot expression that fills it (ValueExpression) and
        /// uses the same expression for sorting; Entity holds the DTO member name.
        /// </summary>
        private DtoColumnDefinitionsContainerAngebot GetColumnDefinitions()
        {
            _logger.LogTrace("{Method} ()", nameof(GetColumnDefinitions));

            var result = new DtoColumnDefinitionsContainerAngebot
            {
                Definitions = new DtoColumnDefinitionAngebotBase[]
                {
                    new DtoColumnDefinitionAngebot<string>
                    {
                        // LoadAngeboteAsync matches filter.Sortierung.ColumnId against this value
                        // to choose the sort column, so ids must stay unique within the array.
                        ColumnId = 1,
                        Name = "Angebotsnummer",
                        Entity = nameof(DtoAngebot.AngebotNr),
                        DestinationExpression = r => r.AngebotNr,
                        ValueExpression = r => r.AngebotsNr
                    },
                    new DtoColumnDefinitionAngebot<DateTime>
                    {
                        ColumnId = 2,
                        Name = "Datum",
                        Entity = nameof(DtoAngebot.Datum),
                        DestinationExpression = r => r.Datum,
                        ValueExpression = r => r.Erstellungsdatum!.Value
                    },
                    new DtoColumnDefinitionAngebot<string>
                    {
                        ColumnId = 3,
                        Name = "Betreff",
                        Entity = nameof(DtoAngebot.Betreff),
                        DestinationExpression = r => r.Betreff,
                        ValueExpression = r => r.Betreff
                    },
                    new DtoColumnDefinitionAngebot<AdrAdressen, DtoAdresse>
                    {
                        ColumnId = 4,
                        Name = "Adresse",
                        Entity = nameof(DtoAngebot.Adresse),
                        DestinationExpression = r => r.Adresse,
                        ValueExpression = r => r.Adresse
                    },
                    new DtoColumnDefinitionAngebot<decimal>
                    {
                        ColumnId = 5,
                        Name = "Wert",
                        Entity = nameof(DtoAngebot.Wert),
                        DestinationExpression = r => r.Wert,
                        ValueExpression = r => (decimal)r.Bruttowert
                    },
                    new DtoColumnDefinitionAngebot<int?>
                    {
                        ColumnId = 6,
                        Name = "Nachtragsnummer",
                        Entity = nameof(DtoAngebot.NachtragNr),
                        DestinationExpression = r => r.NachtragNr,
                        ValueExpression = r => r.NachtragsNr
                    },
                    new DtoColumnDefinitionAngebot<int>
                    {
                        ColumnId = 7,
                        Name = "Status",
                        Entity = nameof(DtoAngebot.Status),
                        DestinationExpression = r => r.Status,
                        ValueExpression = r => r.AngStatus
                    }
                }
            };

            return result;
        }
    }
}
