/*
 * Counts and pages the invoices (Rechnung rows) of one Vorgang, selected by project number and a
 * one-letter RechArt derived from the requested ErgebnisArt. Both query paths first check the
 * Rechnung_Abfragen right and give back zero or an empty list below Lesen, then add every address
 * restriction the right service returns. The list path builds a fresh AutoMapper configuration
 * from the cached column definitions, where each column supplies its own member mapping and
 * optional sort. It then sorts, pages and projects the query to DtoRechnung inside the database.
 * The lookup methods supply display texts for the enum values these DTOs carry.
 */
using System.Linq.Expressions;

using AutoMapper;
using AutoMapper.QueryableExtensions;

using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Values.Journal;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Allgemein;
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

using LinqKit;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige;

/// <summary>
/// Dependencies arrive through the primary constructor; the column definitions it hands out live in
/// a static field, so all instances share one set.
/// </summary>
internal class VorgangAnzeigeRechnungService(ILogger<VorgangAnzeigeRechnungService> logger, IRechtService rechtService, Model.IAlvedorContext ctx,
                                             IMapperConfigurationFactory mapperConfigurationFactory) : IVorgangAnzeigeRechnungService {
  #region Public methods and operators

  public async Task<int> LoadAnzahlAsync(ErgebnisArt art, string vorgangNr)
  {
    logger.LogTrace("{Method} ({art}, {vorgangNr})", nameof(LoadAnzahlAsync), art, vorgangNr);

    // A missing read right is not an error here: the caller simply sees a count of 0.
    var recht = await rechtService.LoadRechtByIdAsync(Recht.Rechnung_Abfragen);
    if (recht.Level < RechtLevel.Lesen)
      return 0;

    // Runs before any query, so an ErgebnisArt outside Projekt, Regie and Wartung throws instead
    // of counting; for example Regie becomes "K".
    var rechArt = GetRechArt(art);

    var query = ctx.Rechnung
                   .Where(r => r.ProjNr == vorgangNr)
                   .Where(r => r.RechArt == rechArt);

    // A null result means no restriction. Otherwise each expression is appended as its own Where,
    // so with two restrictions a and b the query becomes query.Where(a).Where(b) and a row must
    // satisfy both.
    var expressions = await rechtService.ErzeugeBeschraenkterRechnungAdresszugriffAsync();
    if (expressions != null)
      query = expressions.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));

    // Counts the whole restricted set with no paging, so it gives the total a paged
    // LoadRechnungenAsync call is drawn from.
    var anzahlGesamt = await query.CountAsync();

    return anzahlGesamt;
  }

  public DtoColumnDefinitionsContainerBase RechnugColumnDefinitionsContainer
  {
    get
    {
      logger.LogTrace("{Method}", nameof(RechnugColumnDefinitionsContainer));

      // Built on first access from any instance and reused afterwards; the cast in
      // LoadRechnungenAsync depends on this value coming from GetColumnDefinitions.
      return _columnDefinitions ??= GetColumnDefinitions();
    }
  }

  public IDictionary<RechnungArt, string> GetRechnungArtLookup()
  {
    // A new dictionary is returned on every call, so callers may change it without affecting
    // others; it holds the four RechnungArt values that the Art column can produce.
    var result = new Dictionary<RechnungArt, string> {
      { RechnungArt.Abschlag, "Abschlag" },
      { RechnungArt.Gutschrift, "Gutschrift" },
      { RechnungArt.Rechnung, "Rechnung" },
      { RechnungArt.Schlussrechnung, "Schlussrechnung" }
    };

    return result;
  }

  public IDictionary<ZahlungStatus, string> GetZahlungStatusLookup()
  {
    // Texts for the six ZahlungStatus values; Offen is also what the ZahlungStatus column reports
    // when the database value is null.
    var result = new Dictionary<ZahlungStatus, string> {
      { ZahlungStatus.Bezahlt, "Bezahlt" },
      { ZahlungStatus.Offen, "Offen" },
      { ZahlungStatus.Storno, "Storniert" },
      { ZahlungStatus.TeilVerrechnet, "Teilverrechnet" },
      { ZahlungStatus.Teilzahlung, "Teilbezahlt" },
      { ZahlungStatus.Verrechnet, "Verrechnet" }
    };

    return result;
  }

  public IDictionary<MahnStatus, string> GetMahnungStatusLookup()
  {
    // Only the four dunning levels have texts; the Mahnstatus column turns a stored 0 into null,
    // so "no dunning" never needs a lookup entry.
    var result = new Dictionary<MahnStatus, string> {
      { MahnStatus.Stufe1, "Stufe 1" },
      { MahnStatus.Stufe2, "Stufe 2" },
      { MahnStatus.Stufe3, "Stufe 3" },
      { MahnStatus.Stufe4, "Stufe 4" }
    };

    return result;
  }

  public async Task<IEnumerable<DtoRechnung>> LoadRechnungenAsync(DtoVorgangFilterRechnung filter)
  {
    logger.LogTrace("{Method} ({filter})", nameof(LoadRechnungenAsync), filter);

    var recht = await rechtService.LoadRechtByIdAsync(Recht.Rechnung_Abfragen);
    if (recht.Level < RechtLevel.Lesen)
      return [];

    // The container is typed as the base class on the public property, so it is cast back to the
    // invoice container to reach the Rechnung column definitions.
    var columnDefinitions = ((DtoColumnDefinitionsContainerRechnung) RechnugColumnDefinitionsContainer).Definitions;

    // The mapper is configured per call. The address and ErlGrp-to-DtoAbteilung maps are
    // registered because the Adresse and Abteilung columns project whole nested entities. Each
    // column definition then receives the Rechnung-to-DtoRechnung map expression to configure its
    // own destination member.
    var mapper = mapperConfigurationFactory.Create(cfg => {
      cfg.MapAdresse<DtoAdresse>(false);
      cfg.CreateMap<ErlGrp, DtoAbteilung>();
      var mapExpression = cfg.CreateMap<Rechnung, DtoRechnung>();

      foreach (var column in columnDefinitions)
        ((DtoColumnDefinitionRechnungBase) column).Map(mapExpression);
    });

    // Same translation as in LoadAnzahlAsync, so count and list always select the same kind of
    // invoice for a given filter.
    var rechArt = GetRechArt(filter.Art);

    var query = ctx.Rechnung
                   .Where(r => r.ProjNr == filter.VorgangNr)
                   .Where(r => r.RechArt == rechArt);

    // Identical restriction step to LoadAnzahlAsync; keeping both the same keeps the total count
    // consistent with the rows that can be paged through.
    var expressions = await rechtService.ErzeugeBeschraenkterRechnungAdresszugriffAsync();
    if (expressions != null)
      query = expressions.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));

    // ErstDat is the fallback sort key. Without any Sortierung it sorts descending, newest first,
    // but when the requested ColumnId matches no definition it sorts ascending on the same key.
    Expression<Func<Rechnung, DateTime?>> standardSortierung = p => p.ErstDat;
    if (filter.Sortierung == null)
    {
      query = query.OrderByDescending(standardSortierung);
    }
    else
    {
      // The column is found by ColumnId among the cached definitions; the matching definition
      // applies its own ordering in the requested direction to the query.
      var sortColumn = (DtoColumnDefinitionRechnungBase?) columnDefinitions.FirstOrDefault(c => c.ColumnId == filter.Sortierung.ColumnId);
      query = sortColumn == null ? query.OrderBy(standardSortierung) : sortColumn.AddSorting(query, filter.Sortierung.Sortierung);
    }

    // Paging follows sorting so Skip and Take cut a stable window: Offset 40 with Count 20 returns
    // rows 41 to 60 of the sorted result. ProjectTo turns the column mappings into the database
    // select rather than loading entities first.
    var list = await query.Skip(filter.Offset)
                          .Take(filter.Count)
                          .ProjectTo<DtoRechnung>(mapper)
                          .ToListAsync();

    return list;
  }

  #endregion

  #region Methods

  /// <summary>
  /// Builds the eleven column definitions once for the static cache. Each pairs a ColumnId taken
  /// from VorgangRechnungListHeaderNames with a display name, an Entity key, the DtoRechnung member
  /// it fills and the expression reading the value from Rechnung.
  /// </summary>
  private DtoColumnDefinitionsContainerRechnung GetColumnDefinitions()
  {
    logger.LogTrace("{Method} ()", nameof(GetColumnDefinitions));

    // Several value expressions normalise data: ZahlungStatus null becomes Offen, Mahnstatus 0
    // becomes null, an empty RegieProjekt becomes null for ZuProjNr, and Bruttowert is cast to
    // decimal. Datum reads ErstDat!.Value, so it assumes the date is set on listed rows.
    var result = new DtoColumnDefinitionsContainerRechnung {
      Definitions = [
                      new DtoColumnDefinitionRechnung<string> {
                                                                // The Art column derives its value from RechTyp: 2
                                                                // gives Gutschrift, 3 gives Abschlag, 4 gives
                                                                // Schlussrechnung, and any other value, for example
                                                                // 1, falls through to Rechnung.
                                                                ColumnId              = (int) VorgangRechnungListHeaderNames.RechnungNr,
                                                                Name                  = "Rechnungsnummer",
                                                                Entity                = "RechnungNr",
                                                                DestinationExpression = d => d.RechnungNr,
                                                                ValueExpression       = r => r.RechNr
                                                              },
                      new DtoColumnDefinitionRechnung<DateTime> {
                                                                  ColumnId              = (int) VorgangRechnungListHeaderNames.Datum,
                                                                  Name                  = "Datum",
                                                                  Entity                = "Datum",
                                                                  DestinationExpression = d => d.Datum,
                                                                  ValueExpression       = r => r.ErstDat!.Value
                                                                },
                      new DtoColumnDefinitionRechnung<AdrAdressen, DtoAdresse> {
                                                                                 ColumnId              = (int) VorgangRechnungListHeaderNames.Adresse,
                                                                                 Name                  = "Adresse",
                                                                                 Entity                = "Adresse",
                                                                                 DestinationExpression = d => d.Adresse,
                                                                                 ValueExpression       = r => r.Adresse
                                                                               },
                      new DtoColumnDefinitionRechnung<string> {
                                                                ColumnId              = (int) VorgangRechnungListHeaderNames.Betreff,
                                                                Name                  = "Betreff",
                                                                Entity                = "Betreff",
                                                                DestinationExpression = d => d.Betreff,
                                                                ValueExpression       = r => r.Betreff
                                                              },
                      new DtoColumnDefinitionRechnung<RechnungArt> {
                                                                     ColumnId              = (int) VorgangRechnungListHeaderNames.Art,
                                                                     Name                  = "Art",
                                                                     Entity                = "Art",
                                                                     DestinationExpression = d => d.Art,
                                                                     ValueExpression = r => r.RechTyp == 2
                                                                                              ? RechnungArt.Gutschrift
                                                                                              : r.RechTyp == 3
                                                                                                ? RechnungArt.Abschlag
                                                                                                : r.RechTyp == 4
                                                                                                  ? RechnungArt.Schlussrechnung
                                                                                                  : RechnungArt.Rechnung
                                                                   },
                      new DtoColumnDefinitionRechnung<decimal> {
                                                                 ColumnId              = (int) VorgangRechnungListHeaderNames.BruttoWert,
                                                                 Name                  = "Brutto-Betrag",
                                                                 Entity                = "BruttoBetrag",
                                                                 DestinationExpression = d => d.BruttoBetrag,
                                                                 ValueExpression       = r => (decimal) r.Bruttowert
                                                               },
                      new DtoColumnDefinitionRechnung<decimal?> {
                                                                  ColumnId              = (int) VorgangRechnungListHeaderNames.Restforderung,
                                                                  Name                  = "Restforderung",
                                                                  Entity                = "Restforderung",
                                                                  DestinationExpression = d => d.Restforderung,
                                                                  ValueExpression       = r => r.RestBetrag
                                                                },
                      new DtoColumnDefinitionRechnung<ZahlungStatus> {
                                                                       ColumnId              = (int) VorgangRechnungListHeaderNames.ZahlungsStatus,
                                                                       Name                  = "Zahlungstatus",
                                                                       Entity                = "ZahlungStatus",
                                                                       DestinationExpression = d => d.ZahlungStatus,
                                                                       ValueExpression       = r => r.ZahlungStatus == null ? ZahlungStatus.Offen : r.ZahlungStatus.Value
                                                                     },
                      new DtoColumnDefinitionRechnung<MahnStatus?> {
                                                                     ColumnId              = (int) VorgangRechnungListHeaderNames.Mahnstatus,
                                                                     Name                  = "Mahnstatus",
                                                                     Entity                = "MahnStatus",
                                                                     DestinationExpression = d => d.MahnStatus,
                                                                     ValueExpression       = r => r.Mahnstatus == 0 ? null : (MahnStatus?) r.Mahnstatus
                                                                   },
                      new DtoColumnDefinitionRechnung<ErlGrp, DtoAbteilung> {
                                                                              ColumnId              = (int) VorgangRechnungListHeaderNames.Abteilung,
                                                                              Name                  = "Abteilung",
                                                                              Entity                = "Abteilung",
                                                                              DestinationExpression = d => d.Abteilung,
                                                                              ValueExpression       = r => r.Abteilung
                                                                            },
                      new DtoColumnDefinitionRechnung<string> {
                                                                ColumnId              = (int) VorgangRechnungListHeaderNames.ZuProjNr,
                                                                Name                  = "Zu Projekt",
                                                                Entity                = "ZuProjNr",
                                                                DestinationExpression = d => d.ZuProjNr,
                                                                ValueExpression = r => string.IsNullOrEmpty(r.RegieProjekt)
                                                                                         ? null
                                                                                         : r.RegieProjekt
                                                              }
                    ]
    };

    // The container is returned uncached here; the property getter stores it in the static field.
    return result;
  }

  /// <summary>
  /// Translates the result kind into the RechArt letter stored on Rechnung rows; both query methods
  /// call it, and any unmapped value throws AlvedorArgumentException naming the parameter.
  /// </summary>
  private string GetRechArt(ErgebnisArt art)
  {
    logger.LogTrace("{Method} ({art})", nameof(GetRechArt), art);

    // Projekt maps to "P", Regie to "K" and Wartung to "W"; every other enum value, including one
    // cast from an unknown integer, takes the throwing branch.
    var rechArt = art switch {
      ErgebnisArt.Projekt => "P",
      ErgebnisArt.Regie   => "K",
      ErgebnisArt.Wartung => "W",
      _                   => throw new AlvedorArgumentException($"Die Art \"{art}\" ist nicht definiert.", nameof(art))
    };

    return rechArt;
  }

  #endregion

  #region Fields

  /// <summary>
  /// Static and nullable: it stays null until the property is first read, then holds one shared
  /// container for the rest of the process.
  /// </summary>
  private static DtoColumnDefinitionsContainerRechnung? _columnDefinitions;

  #endregion
}
