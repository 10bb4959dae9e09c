/*
 * Serves the assembly-order list for one Vorgang: it counts and pages through MontJourn rows whose
 * MontageauftragsArt is Arbeitsstunden, after checking the caller's ProduktionsUebersicht right.
 * LoadAnzahlAsync and LoadMontageauftraegeAsync both turn the requested ErgebnisArt into a
 * Vorgangsart through GetVorgangsart and apply the same three filters, so a count and a page
 * describe the same row set. The column definitions from GetColumnDefinitions are cached in a
 * static field. They are reused both to build the AutoMapper projection and to resolve a sort
 * request by ColumnId. GetMontageauftragStatus supplies German display labels for the Status
 * values.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige;

internal class VorgangAnzeigeMontageauftragService : IVorgangAnzeigeMontageauftragService
{
    private readonly ILogger<VorgangAnzeigeMontageauftragService> _logger;
    private readonly IRechtService _rechtService;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;

    /// <summary>
    /// Shared by every instance of the service; filled on the first read of
    /// MontageauftragColumnDefinitionsContainer and not rebuilt afterwards.
    /// </summary>
    private static DtoColumnDefinitionsContainerMontageauftrag _columnDefinitions;

    public VorgangAnzeigeMontageauftragService(ILogger<VorgangAnzeigeMontageauftragService> logger, IRechtService rechtService, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory)
    {
        _logger = logger;
        _rechtService = rechtService;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
    }

    /// <summary>
    /// Builds a new dictionary on each call with labels for eleven Status values, so a caller can
    /// change its copy without affecting others.
    /// </summary>
    public IDictionary<Status, string> GetMontageauftragStatus()
    {
        _logger.LogTrace("{Method} ()", nameof(GetMontageauftragStatus));

        return new Dictionary<Status, string>
        {
            { Status.Erzeugt, "Erzeugt" },
            { Status.Wartend, "Wartend" },
            { Status.Freigegeben, "Freigegeben" },
            { Status.AnMonteurAusgegeben, "An Monteur ausgegeben" },
            { Status.AnMobilenMonteurAusgegeben, "An Mob. Monteur ausgegeben" },
            { Status.InArbeit, "In Arbeit" },
            { Status.Rückgemeldet, "Rückgemeldet" },
            { Status.InBearbeitung, "In Bearbeitung" },
            { Status.ZurAbrechnung, "Zur Abrechnung" },
            { Status.Erledigt, "Erledigt" },
            { Status.ErledigtStorniert, "Erledigt/Storniert" },
        };
    }

    public async Task<int> LoadAnzahlAsync(ErgebnisArt art, string vorgangNr)
    {
        _logger.LogTrace("{Method} ({art}, {vorgangNr})", nameof(LoadAnzahlAsync), art, vorgangNr);

        // A level below Lesen returns 0 instead of throwing, so a caller without read permission
        // sees no rows rather than an error; the int casts mean the check depends on the numeric
        // order of RechtLevel.
        var recht = await _rechtService.LoadRechtByIdAsync(Recht.ProduktionsUebersicht);
        if ((int)recht.Level < (int)RechtLevel.Lesen)
        {
            return 0;
        }

        // Runs after the rights check, so an undefined art throws only for callers that have read
        // permission.
        var vorgangsart = GetVorgangsart(art);

        // These filters match the query in LoadMontageauftraegeAsync, but without offset or count,
        // so the result is the total behind the paged list.
        var anzahl = await _ctx
            .MontJourn
            .Where(r => r.VorgangsNr == vorgangNr)
            .Where(r => r.Vorgangsart == vorgangsart)
            .Where(r => r.MontageauftragsArt == Auftragsart.Arbeitsstunden) //Nur Arbeitsstunden
            .CountAsync();

        return anzahl;
    }

    public DtoColumnDefinitionsContainerBase MontageauftragColumnDefinitionsContainer
    {
        get
        {
            _logger.LogTrace("{Method}", nameof(MontageauftragColumnDefinitionsContainer));

            // Builds the definitions lazily on the first access; later accesses from any instance
            // return the cached container.
            return _columnDefinitions ?? (_columnDefinitions = GetColumnDefinitions());
        }
    }

    public async Task<IEnumerable<DtoMontageauftrag>> LoadMontageauftraegeAsync(DtoVorgangFilterMontageauftrag filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadMontageauftraegeAsync), filter);

        var recht = await _rechtService.LoadRechtByIdAsync(Recht.ProduktionsUebersicht);
        if ((int)recht.Level < (int)RechtLevel.Lesen)
        {
            return Array.Empty<DtoMontageauftrag>();
        }

        // The cast holds because the cached value is always the Montageauftrag container returned
        // by GetColumnDefinitions.
        var columnDefinitions = ((DtoColumnDefinitionsContainerMontageauftrag)MontageauftragColumnDefinitionsContainer).Definitions;

        // A new configuration is created on each call. The address and
        // MontStrgTermine-to-DtoTerminBase maps are registered so that column 5 can project its
        // nested Termin. Each column then adds its own member mapping to the
        // MontJourn-to-DtoMontageauftrag map.
        var mapperConfiguration = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapAdresse<Alvedor.Api.Service.Dto.Adressen.DtoAdresse>(false);
            cfg.CreateMap<Model.Entities.Termindaten.MontStrgTermine, Alvedor.Api.Service.Dto.Termin.DtoTerminBase>();

            var map = cfg.CreateMap<MontJourn, DtoMontageauftrag>();

            foreach (var c in columnDefinitions)
            {
                ((DtoColumnDefinitionMontageauftragBase)c).Map(map);
            }
        });

        // Throws AlvedorArgumentException for an art other than Projekt, Regie or Wartung before
        // any query runs.
        var vorgangsart = GetVorgangsart(filter.Art);

        IQueryable<MontJourn> query = _ctx
         .MontJourn
         .Where(r => r.VorgangsNr == filter.VorgangNr)
         .Where(r => r.Vorgangsart == vorgangsart)
         .Where(r => r.MontageauftragsArt == Auftragsart.Arbeitsstunden);//Nur Arbeitsstunden

        // Montageauftragsnummer is the fallback key. It sorts descending when no sort is
        // requested, but ascending when the requested ColumnId matches no column, e.g. ColumnId
        // 99.
        var forDefaultSortierung = (Expression<Func<MontJourn, string>>)(p => p.Montageauftragsnummer);
        if (filter.Sortierung == null)
        {
            query = query.OrderByDescending(forDefaultSortierung);
        }
        else
        {
            // FirstOrDefault takes the first match, so ColumnIds must stay unique for a sort
            // request to reach the intended column.
            var column = (DtoColumnDefinitionMontageauftragBase)columnDefinitions.FirstOrDefault(c => c.ColumnId == filter.Sortierung.ColumnId);
            query = column != null
                ? column.AddSorting(query, filter.Sortierung.Sortierung)
                : query.OrderBy(forDefaultSortierung);
        }

        // Ordering comes before Skip/Take, so with Offset 20 and Count 10 the page holds the 21st
        // to 30th rows in sort order. ProjectTo turns the mapping into the database select, so
        // only mapped values are loaded.
        var daten = await query
            .Skip(filter.Offset)
            .Take(filter.Count)
            .ProjectTo<DtoMontageauftrag>(mapperConfiguration)
            .ToListAsync();

        return daten;
    }

    /// <summary>
    /// Defines eight columns with ids 1 to 8. Each links a DtoMontageauftrag member
    /// (DestinationExpression) to a MontJourn source (ValueExpression). The Hauptmonteur column
    /// yields null for null or -1; otherwise it joins the number and the personnel name, e.g. 12
    /// becomes "(12) " followed by the name. The Datum column reads CreateDate.Value.
    /// </summary>
    private DtoColumnDefinitionsContainerMontageauftrag GetColumnDefinitions()
    {
        _logger.LogTrace("{Method} ()", nameof(GetColumnDefinitions));

        return new DtoColumnDefinitionsContainerMontageauftrag
        {
            Definitions = new DtoColumnDefinitionMontageauftragBase[]
                {
                    new DtoColumnDefinitionMontageauftrag<string>
                    {
                        ColumnId = 1,
                        Name = "Montageauftragsnr.",
                        Entity = nameof(DtoMontageauftrag.MontageauftragNr),
                        DestinationExpression = d => d.MontageauftragNr,
                        ValueExpression = m => m.Montageauftragsnummer
                    },
                    new DtoColumnDefinitionMontageauftrag<DateTime>
                    {
                        ColumnId = 2,
                        Name = "Datum",
                        Entity = nameof(DtoMontageauftrag.Anlagedatum),
                        DestinationExpression = d => d.Anlagedatum,
                        ValueExpression = m => m.CreateDate!.Value
                    },
                    new DtoColumnDefinitionMontageauftrag<string>
                    {
                        ColumnId = 3,
                        Name = "Betreff",
                        Entity = nameof(MontJourn.Betreff),
                        DestinationExpression = d => d.Betreff,
                        ValueExpression = m => m.Betreff
                    },
                    new DtoColumnDefinitionMontageauftrag<string>
                    {
                        ColumnId = 4,
                        Name = "Hauptmonteur",
                        Entity = nameof(MontJourn.Hauptmonteur),
                        DestinationExpression = d => d.Hauptmonteur,
                        ValueExpression = m => m.Hauptmonteur == null || m.Hauptmonteur == -1 ? null : "(" + m.Hauptmonteur!.Value + ") " + m.HauptmonteurPersonal!.Name
                    },
                    new DtoColumnDefinitionMontageauftrag<Model.Entities.Termindaten.MontStrgTermine, Alvedor.Api.Service.Dto.Termin.DtoTerminBase>
                    {
                        ColumnId = 5,
                        Name = "Termin",
                        Entity = nameof(DtoMontageauftrag.Termin),
                        DestinationExpression = d => d.Termin,
                        ValueExpression = m => m.MontStrgTermin
                    },
                    new DtoColumnDefinitionMontageauftrag<Status>
                    {
                        ColumnId = 6,
                        Name = "Status",
                        Entity = nameof(MontJourn.Status),
                        DestinationExpression = d => d.Status,
                        ValueExpression = m => m.Status
                    },
                    new DtoColumnDefinitionMontageauftrag<decimal?>
                    {
                        ColumnId = 7,
                        Name = "Planstunden",
                        Entity = nameof(MontJourn.PlanStunden),
                        DestinationExpression = d => d.PlanStunden,
                        ValueExpression = m => m.PlanStunden
                    },
                    new DtoColumnDefinitionMontageauftrag<string>
                    {
                        ColumnId = 8,
                        Name = "Interne Bemerkung",
                        Entity = nameof(DtoMontageauftrag.InterneBemerkung),
                        DestinationExpression = d => d.InterneBemerkung,
                        ValueExpression = m => m.Bemerkung
                    }
                }
        };
    }

    /// <summary>
    /// Only three ErgebnisArt values have a Vorgangsart; any other value raises
    /// AlvedorArgumentException, which both load methods pass on to their callers.
    /// </summary>
    private Vorgangsart GetVorgangsart(ErgebnisArt art)
    {
        _logger.LogTrace("{Method} ({art})", nameof(GetVorgangsart), art);

        return art switch
        {
            ErgebnisArt.Projekt => Vorgangsart.Projekt,
            ErgebnisArt.Regie => Vorgangsart.Regie,
            ErgebnisArt.Wartung => Vorgangsart.Wartung,
            _ => throw new AlvedorArgumentException($"Die Art \"{art}\" ist nicht definiert.", nameof(art))
        };
    }
}
