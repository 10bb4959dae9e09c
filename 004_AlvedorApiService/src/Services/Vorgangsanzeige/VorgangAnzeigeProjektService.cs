/*
 * Serves the project side of the Vorgang display: for one project number it loads the role
 * addresses, the detail header, the counts per tab, and paged lists of positions, Nachträge and
 * Regie orders. Each public entry point first checks a right through the rights service, then goes
 * through GetDefaultQueryAsync, which adds the user's project and address access restrictions to
 * the project query. The list loaders build an AutoMapper configuration on every call from a set
 * of column definitions. Each definition adds its own member mapping and can add its own sorting,
 * and the query is then paged with Skip/Take and projected with ProjectTo so that EF runs it in
 * the database. The Regie and Nachtrag column definitions are cached in static fields. The
 * position definitions are rebuilt on every access because they depend on the current user's price
 * right.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Position;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Projekt;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.TableMeta;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige;

/// <summary>
/// Implements IVorgangAnzeigeProjektService; counts for Bestellungen, Angebote, Rechnungen,
/// Montageaufträge and Eingangsrechnungen are passed to the sibling services with
/// ErgebnisArt.Projekt, while Nachträge, Regieaufträge and positions are counted here.
/// </summary>
internal class VorgangAnzeigeProjektService : IVorgangAnzeigeProjektService
{
    private readonly ILogger<VorgangAnzeigeProjektService> _logger;
    /// <summary>
    /// EF context queried directly for Projekt, ProjektAdressen, Position, ProjektNachtrag and
    /// Regie; only the Projekt queries pass through GetDefaultQueryAsync.
    /// </summary>
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IRechtService _rechtService;
    private readonly IAdresseService _adresseService;
    /// <summary>
    /// Resolves an address number against the loaded address details and attaches a role label;
    /// used only by LoadAdressenAsync.
    /// </summary>
    private readonly IVorgangAnzeigeHelperService _vorgangAnzeigeHelperService;
    private readonly IVorgangAnzeigeBestellungService _vorgangAnzeigeBestellungService;
    private readonly IVorgangAnzeigeAngebotService _vorgangAnzeigeAngebotService;
    private readonly IVorgangAnzeigeRechnungService _vorgangAnzeigeRechnungService;
    private readonly IVorgangAnzeigeMontageauftragService _vorgangAnzeigeMontageauftragService;
    private readonly IVorgangAnzeigeEingangsrechnungService _vorgangAnzeigeEingangsrechnungService;
    /// <summary>
    /// Supplies the calculation overview that LoadDetailsAsync attaches after the project
    /// projection.
    /// </summary>
    private readonly IVorgangAnzeigeKalkulationUebersichtService _vorgangAnzeigeKalkulationUebersichtService;

    //Statisch weil die Definitionen sich nicht ändern ...
    private static DtoColumnDefinitionsContainerRegieZuProjekt? _columnDefinitionsRegieZuProjekt;
    /// <summary>
    /// Like the Regie container above, this is static, so it is built once and then shared by every
    /// instance and every request; the definitions it holds do not depend on the current user.
    /// </summary>
    private static DtoColumnDefinitionsContainerNachtrag? _columnDefinitionsNachtrag;

    /// <summary>
    /// Every dependency is injected and stored as given; none of them is checked for null here.
    /// </summary>
    public VorgangAnzeigeProjektService(ILogger<VorgangAnzeigeProjektService> logger,
        IAlvedorContext ctx,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IRechtService rechtService,
        IAdresseService adresseService,
        IVorgangAnzeigeHelperService vorgangAnzeigeHelperService,
        IVorgangAnzeigeBestellungService vorgangAnzeigeBestellungService,
        IVorgangAnzeigeAngebotService vorgangAnzeigeAngebotService,
        IVorgangAnzeigeRechnungService vorgangAnzeigeRechnungService,
        IVorgangAnzeigeMontageauftragService vorgangAnzeigeMontageauftragService,
        IVorgangAnzeigeEingangsrechnungService vorgangAnzeigeEingangsrechnungService,
        IVorgangAnzeigeKalkulationUebersichtService vorgangAnzeigeKalkulationUebersichtService)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _rechtService = rechtService;
        _adresseService = adresseService;
        _vorgangAnzeigeHelperService = vorgangAnzeigeHelperService;
        _vorgangAnzeigeBestellungService = vorgangAnzeigeBestellungService;
        _vorgangAnzeigeAngebotService = vorgangAnzeigeAngebotService;
        _vorgangAnzeigeRechnungService = vorgangAnzeigeRechnungService;
        _vorgangAnzeigeMontageauftragService = vorgangAnzeigeMontageauftragService;
        _vorgangAnzeigeEingangsrechnungService = vorgangAnzeigeEingangsrechnungService;
        _vorgangAnzeigeKalkulationUebersichtService = vorgangAnzeigeKalkulationUebersichtService;
    }

    /// <summary>
    /// Returns the project, invoice, architect and builder addresses with their role label,
    /// followed by the extra project addresses without a label. Throws AlvedorDataException when
    /// the project does not exist or the access restrictions hide it.
    /// </summary>
    public async Task<IEnumerable<DtoAdresseDetailsRolle>> LoadAdressenAsync(string vorgangNr)
    {
        _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadAdressenAsync), vorgangNr);

        // The address tab right is checked before any query runs; the other loaders check the
        // general Projekt_Vorgangsanzeige right instead.
        await _rechtService.EnsureZugriffAsync(Recht.Projekt_Vorgangsanzeige_Tab_Adressen, RechtLevel.Lesen);

        // The restricted query yields no row for a project the user may not see, so that case ends
        // in the same exception as a missing project.
        var projektQuery = await GetDefaultQueryAsync(new[] { vorgangNr });

        var projektInfo = await projektQuery.Select(p => new
        {
            Projekt = p.ProjAdr,
            Architekt = p.ArchAdr,
            Bauherr = p.BauHrAdr,
            Rechnung = p.RechAdr,
        })
        .FirstOrDefaultAsync();

        if (projektInfo == null)
            throw new AlvedorDataException($"Es wurden kein Projekt \"{vorgangNr}\" gefunden.");

        var ids = new List<string>();

        // The four role numbers can be null or empty at this point; they are filtered out together
        // with the rest a few lines below.
        ids.AddRange(new[] { projektInfo.Projekt, projektInfo.Rechnung, projektInfo.Architekt, projektInfo.Bauherr });

        // These rows are read without the project restrictions, but this line is only reached
        // after the project itself passed them above.
        var projektadressen = await _ctx.ProjektAdressen
            .Where(p => p.ProjNr == vorgangNr)
            .Where(p => !string.IsNullOrEmpty(p.AdrNrGes))
            .Select(p => p.AdrNrGes)
            .ToListAsync();

        ids.AddRange(projektadressen);
        // Example: Projekt "A1", Rechnung "A1", Architekt null, Bauherr "B2" and extra addresses
        // ["B2", "C3"] give ["A1", "B2", "C3"]. Each number is then requested only once.
        ids = ids.Where(a => !string.IsNullOrEmpty(a)).Distinct().ToList();

        // Happens only when all four role numbers are empty and the project has no extra
        // addresses; in that case the address service is never called.
        if (!ids.Any())
            return Array.Empty<DtoAdresseDetailsRolle>();

        var adresses = await _adresseService.LoadAdressenDetailsAsync(ids);
        var adressen = adresses.ToList();

        // The result is built per role, not per distinct number, so one address can appear more
        // than once. In the example above, A1 appears as both Projekt and Rechnung. The list is
        // nullable because GetAdresse can return null.
        var adresseList = new List<DtoAdresseDetailsRolle?>
        {
            _vorgangAnzeigeHelperService.GetAdresse(adressen, projektInfo.Projekt, "Projekt"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, projektInfo.Rechnung, "Rechnung"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, projektInfo.Architekt, "Architekt"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, projektInfo.Bauherr, "Bauherr")
        };

        // This uses the undeduplicated extra list, so B2 from the example appears again with an
        // empty role, and a number stored twice in ProjektAdressen appears twice.
        adresseList.AddRange(projektadressen.Select(adrNrGes => _vorgangAnzeigeHelperService.GetAdresse(adressen, adrNrGes, string.Empty)));

        // Null entries from GetAdresse are dropped here; the filter is lazy over the list built
        // above.
        return adresseList.Where(a => a is not null).Select(a => a!);
    }

    /// <summary>
    /// Prüft welche Projektnummern sind vorhanden und in welchen darf der Benutzer überhaupt nachschauen
    /// </summary>
    /// <param name="projektNummern">Projekt Nummern die geprüft werden</param>
    /// <returns>eine Auflistung der Projekt Nummern welche vorhanden und geeignet sind</returns>
    public async Task<IEnumerable<string>> ValidateAsync(IEnumerable<string> projektNummern)
    {
        // Unlike LoadAdressenAsync and LoadDetailsAsync, a missing right here gives an empty
        // result rather than going through EnsureZugriffAsync.
        _logger.LogTrace("{Method} ({projektNummern})", nameof(ValidateAsync), projektNummern);

        var recht = await _rechtService.LoadRechtByIdAsync(Recht.Projekt_Vorgangsanzeige);

        //Level 10 wird zur Validierung reichen ...
        if (recht.Level is < RechtLevel.Lesen) return Array.Empty<string>();

        // Only numbers that exist and pass the access restrictions come back. No ordering is
        // applied, and the database decides the order; an empty input gives an empty result.
        var query = await GetDefaultQueryAsync(projektNummern);

        return await query.Select(p => p.ProjNr).ToListAsync();
    }

    /// <summary>
    /// ErstelltEine DtoTableMeta welche die Standardeinstellung in Bezug auf die Spalten widerspiegeln.
    /// </summary>
    /// <returns>Standardeinstellungen der Tabellenspalten</returns>
    public DtoTableMeta GetDefaultTableMeta()
    {
        // Nine columns, each with an Order equal to its ColumnId. These match ColumnIds 1 to 9 of
        // the position definitions built in GetPositionColumnDefinitionsAsync.
        _logger.LogTrace("{Method} ()", nameof(GetDefaultTableMeta));

        var tableMeta = new DtoTableMeta
        {
            Columns = new[]
            {
                new DtoColumnMeta{ColumnId = 1, Order = 1},
                new DtoColumnMeta{ColumnId = 2, Order = 2},
                new DtoColumnMeta{ColumnId = 3, Order = 3},
                new DtoColumnMeta{ColumnId = 4, Order = 4},
                new DtoColumnMeta{ColumnId = 5, Order = 5},
                new DtoColumnMeta{ColumnId = 6, Order = 6},
                new DtoColumnMeta{ColumnId = 7, Order = 7},
                new DtoColumnMeta{ColumnId = 8, Order = 8},
                new DtoColumnMeta{ColumnId = 9, Order = 9}
            }
        };

        return tableMeta;
    }

    /// <summary>
    /// Ermittelt die verfügbaren Tabellenspalten für die Position
    /// </summary>
    public DtoColumnDefinitionsContainerBase PositionColumnDefinitionsContainer
    {
        get
        {
            _logger.LogTrace("{Method}", nameof(PositionColumnDefinitionsContainer));
            // Blocks the calling thread until the price right has been loaded. A new container is
            // built on every read, so the price columns always follow the current user's right.
            return GetPositionColumnDefinitionsAsync().GetAwaiter().GetResult();
        }
    }


    public DtoColumnDefinitionsContainerBase RegieZuProjektColumnDefinitionsContainer
    {
        get
        {
            _logger.LogTrace("{Method}", nameof(RegieZuProjektColumnDefinitionsContainer));
            // The container is built on the first read and reused afterwards;
            // GetRegieZuProjektColumnDefinitions itself does not touch the rights service.
            return _columnDefinitionsRegieZuProjekt ?? (_columnDefinitionsRegieZuProjekt = GetRegieZuProjektColumnDefinitions());
        }
    }

    public DtoColumnDefinitionsContainerBase NachtragColumnDefinitionsContainer
    {
        get
        {
            _logger.LogTrace("{Method}", nameof(NachtragColumnDefinitionsContainer));
            // Same lazy pattern as above, using the static Nachtrag field.
            return _columnDefinitionsNachtrag ?? (_columnDefinitionsNachtrag = GetNachtragColumnDefintions());
        }
    }

    /// <summary>
    /// Each count is awaited before the next one starts, so all of them run one after another and
    /// none run in parallel. The three counts computed in this class return 0 when the project is
    /// not visible.
    /// </summary>
    public async Task<DtoVorgangAnzahlenProjekt> LoadAnzahlenAsync(string vorgangNr)
    {
        _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadAnzahlenAsync), vorgangNr);

        var result = new DtoVorgangAnzahlenProjekt
        {
            Bestellungen = await _vorgangAnzeigeBestellungService.LoadAnzahlAsync(ErgebnisArt.Projekt, vorgangNr),
            Angebote = await _vorgangAnzeigeAngebotService.LoadAnzahlAsync(ErgebnisArt.Projekt, vorgangNr),
            Rechnungen = await _vorgangAnzeigeRechnungService.LoadAnzahlAsync(ErgebnisArt.Projekt, vorgangNr),
            Montageauftraege = await _vorgangAnzeigeMontageauftragService.LoadAnzahlAsync(ErgebnisArt.Projekt, vorgangNr),
            Nachtraege = await LoadAnzahlNachtraegeAsync(vorgangNr),
            Regieauftraege = await LoadAnzahlRegieauftraegeAsync(vorgangNr),
            Eingangsrechnungen = await _vorgangAnzeigeEingangsrechnungService.LoadAnzahlAsync(ErgebnisArt.Projekt, vorgangNr),
            Positionen = await LoadPositionenAnzahlAsync(vorgangNr),
        };
        return result;
    }

    public async Task<IEnumerable<DtoRegieZuProjekt>> LoadRegieauftraegeAsync(DtoVorgangFilterRegieZuProjekt filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadRegieauftraegeAsync), filter);

        var recht = await _rechtService.LoadRechtByIdAsync(Recht.Projekt_Vorgangsanzeige);

        //Level 10 wird zur Validierung reichen ...
        if (recht.Level is < RechtLevel.Lesen) return Array.Empty<DtoRegieZuProjekt>();

        // The Regie query below reads _ctx.Regie directly, so the project's visibility has to be
        // checked separately first.
        if (!await IstProjektSichtbarAsync(filter.VorgangNr)) return Array.Empty<DtoRegieZuProjekt>();

        // The property is typed as the base container; the cast holds because
        // GetRegieZuProjektColumnDefinitions always builds this concrete type.
        var columnDefinitions = ((DtoColumnDefinitionsContainerRegieZuProjekt)RegieZuProjektColumnDefinitionsContainer).Definitions;
        // A new mapper configuration is built on every call. Each column definition adds the
        // ForMember for its destination property, so ProjectTo selects only the columns that are
        // defined.
        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            // Needed by the Lieferadresse column, which maps an AdrAdressen entity to DtoAdresse.
            cfg.MapAdresse<DtoAdresse>();

            var mappingregieZuProjekt = cfg.CreateMap<Model.Entities.Regie.Regie, DtoRegieZuProjekt>();

            foreach (var columnDefinition in columnDefinitions)
            {
                ((DtoColumnDefinitionRegieZuProjektBase)columnDefinition).Map(mappingregieZuProjekt);
            }
        });

        // Regie orders belong to the project through ZuProjNr; their own number is ProjNr, which
        // the Nummer column and the default sort use.
        var query = _ctx.Regie
            .Where(n => n.ZuProjNr == filter.VorgangNr);

        //Sortieren
        Expression<Func<Model.Entities.Regie.Regie, string>> idSorting = (p) => p.ProjNr;
        // Without a sort request the list is sorted by ProjNr descending. A request for a ColumnId
        // that has no definition, for example 9, falls back to ProjNr ascending.
        if (filter.Sortierung == null)
        {
            query = query.OrderByDescending(idSorting);
        }
        else
        {
            var columnDefinition = (DtoColumnDefinitionRegieZuProjektBase?)columnDefinitions.FirstOrDefault(c => c.ColumnId == filter.Sortierung.ColumnId);
            query = columnDefinition == null ? query.OrderBy(idSorting) : columnDefinition.AddSorting(query, filter.Sortierung.Sortierung);
        }
        // Paging runs after the ordering, so Offset 20 with Count 10 returns rows 21 to 30 of the
        // chosen sort. ProjectTo turns the mapping into the SQL select.
        var returnvalue = await query
            .Skip(filter.Offset)
            .Take(filter.Count)
            .ProjectTo<DtoRegieZuProjekt>(mapper)
            .ToListAsync();
        return returnvalue;
    }

    /// <summary>
    /// Lädt die anzuzeigenden Nachträge
    /// </summary>
    /// <param name="filter">ermittelte Einstellungen</param>
    /// <returns>Auflistung der Nachträge</returns>
    public async Task<IEnumerable<DtoNachtrag>> LoadNachtraegeAsync(DtoVorgangFilterNachtrag filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadNachtraegeAsync), filter);

        var recht = await _rechtService.LoadRechtByIdAsync(Recht.Projekt_Vorgangsanzeige);

        //Level 10 wird zur Validierung reichen ...
        if (recht.Level is < RechtLevel.Lesen) return Array.Empty<DtoNachtrag>();

        // As for Regie, ProjektNachtrag is read without the project restrictions, so the
        // visibility check has to run first.
        if (!await IstProjektSichtbarAsync(filter.VorgangNr)) return Array.Empty<DtoNachtrag>();

        // The cast holds because GetNachtragColumnDefintions always builds a
        // DtoColumnDefinitionsContainerNachtrag.
        var columnDefinitions = ((DtoColumnDefinitionsContainerNachtrag)NachtragColumnDefinitionsContainer).Definitions;

        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapAdresse<DtoAdresse>();

            var mappingPosition = cfg.CreateMap<ProjektNachtrag, DtoNachtrag>();

            foreach (var columnDefinition in columnDefinitions)
            {
                ((DtoColumnDefinitionNachtragBase)columnDefinition).Map(mappingPosition);
            }
        });

        var query = _ctx.ProjektNachtrag
            .Where(n => n.ProjNr == filter.VorgangNr);

        //Sortieren
        Expression<Func<ProjektNachtrag, int>> idSorting = (p) => p.Nachtrag;
        // By default the newest Nachtrag number comes first. An unknown ColumnId sorts by Nachtrag
        // ascending instead.
        if (filter.Sortierung == null)
        {
            query = query.OrderByDescending(idSorting);
        }
        else
        {
            var columnDefinition = (DtoColumnDefinitionNachtragBase?)columnDefinitions.FirstOrDefault(c => c.ColumnId == filter.Sortierung.ColumnId);
            query = columnDefinition == null ? query.OrderBy(idSorting) : columnDefinition.AddSorting(query, filter.Sortierung.Sortierung);
        }
        // Offset and Count are passed straight to Skip and Take after the ordering; ProjectTo
        // evaluates the Wert column's sum subquery in the database.
        var returnvalue = await query
            .Skip(filter.Offset)
            .Take(filter.Count)
            .ProjectTo<DtoNachtrag>(mapper)
            .ToListAsync();
        return returnvalue;
    }

    /// <summary>
    /// Throws AlvedorDataException when the project is missing or hidden by the access
    /// restrictions, instead of returning an empty result as the list loaders do.
    /// </summary>
    public async Task<DtoDetailsBase> LoadDetailsAsync(string vorgangNr)
    {
        _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadDetailsAsync), vorgangNr);

        await _rechtService.EnsureZugriffAsync(Recht.Projekt_Vorgangsanzeige, RechtLevel.Lesen);

        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapAbteilung();
            cfg.MapKategorie();

            cfg.CreateMap<Projekt, DtoDetailsProjekt>()
                .ForMember(d => d.Nummer, opt => opt.MapFrom(p => p.ProjNr))
                .ForMember(d => d.Betreff, opt => opt.MapFrom(p => p.ProjBezeichnung))
                .ForMember(d => d.Status, opt => opt.MapFrom(p => p.AuftragStatus ?? ProjektHauptstatus.Angebot))
                .ForMember(d => d.Vertrieb, opt => opt.MapFrom(p => p.Vertrieb))
                .ForMember(d => d.AuftragSumme, opt => opt.MapFrom(p => p.AuftragsSumme))
                .ForMember(d => d.AuftragDatum, opt => opt.MapFrom(p => p.AuftragsDatum))
                .ForMember(d => d.SubmissionDatum, opt => opt.MapFrom(p => p.Submissionsdatum))
                .ForMember(d => d.KalkulationUebersicht, opt => opt.Ignore());
        });

        var query = await GetDefaultQueryAsync(new[] { vorgangNr });

        var projektInfo = await query.ProjectTo<DtoDetailsProjekt>(mapper).FirstOrDefaultAsync();

        if (projektInfo == null)
            throw new AlvedorDataException($"Der Vorgang \"{vorgangNr}\" wurde nicht gefunden, oder das Projekt darf nicht angezeigt werden.");

        // Runs only after the project has passed the access restrictions above.
        var uebersicht = await _vorgangAnzeigeKalkulationUebersichtService.LoadProjektUebersichtAsync(vorgangNr);
        projektInfo.KalkulationUebersicht = uebersicht;

        return projektInfo;
    }

    public async Task<IEnumerable<DtoVorgangPosition>> LoadPositionenAsync(DtoVorgangFilter filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadPositionenAsync), filter);

        await _rechtService.EnsureZugriffAsync(Recht.Projekt_Vorgangsanzeige, RechtLevel.Lesen);

        // The position query reads _ctx.Position directly, so the project's visibility is checked
        // here first.
        if (!await IstProjektSichtbarAsync(filter.VorgangNr)) return Array.Empty<DtoVorgangPosition>();

        var columnDefinitions = ((DtoColumnDefinitionsContainerProjekt)PositionColumnDefinitionsContainer).Definitions;

        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            // Position entities are projected into DtoVorgangPositionProjekt; each of the nine
            // column definitions adds its member mapping.
            var mappingPosition = cfg.CreateMap<Position, DtoVorgangPositionProjekt>();

            foreach (var columnDefinition in columnDefinitions)
            {
                ((DtoColumnDefinitionPositionBase<Position, DtoVorgangPositionProjekt>)columnDefinition).Map(mappingPosition);
            }

            // Rows with PosSaKZ "T" get SubHeader true; every other row gets null, not false.
            mappingPosition.ForMember(d => d.SubHeader, e => e.MapFrom(d => d.PosSaKZ == "T" ? true : (bool?)null));
        });

        // Rows with PosSaSZ "D" are excluded. LoadPositionenAnzahlAsync uses the same filter, so
        // the tab count matches the number of rows that can be paged.
        var query = _ctx.Position
            .Where(p => p.PosProj == filter.VorgangNr)
            .Where(p => p.PosSaSZ != "D");

        //Sortieren
        Expression<Func<Position, string>> idSorting = (p) => p.PosKey;
        // Positions are sorted by PosKey ascending by default; an unknown ColumnId uses the same
        // ascending order.
        if (filter.Sortierung == null)
        {
            query = query.OrderBy(idSorting);
        }
        else
        {
            var columnDefinition = (DtoColumnDefinitionProjektBase?)columnDefinitions.FirstOrDefault(c => c.ColumnId == filter.Sortierung.ColumnId);
            query = columnDefinition == null ? query.OrderBy(idSorting) : columnDefinition.AddSorting(query, filter.Sortierung.Sortierung);
        }
        // Offset and Count apply after the sort; each row is projected according to the column
        // expressions of the container built for this request.
        var returnvalue = await query
            .Skip(filter.Offset)
            .Take(filter.Count)
            .ProjectTo<DtoVorgangPositionProjekt>(mapper)
            .ToListAsync();
        return returnvalue;
    }

    #region "Container"

    /// <summary>
    /// Builds the position columns for the current user. It is not cached, because columns 6 and 7
    /// depend on the user's price right.
    /// </summary>
    private async Task<DtoColumnDefinitionsContainerProjekt> GetPositionColumnDefinitionsAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(GetPositionColumnDefinitionsAsync));

        // The bool is read once and captured in the Einzelpreis and Gesamtpreis expressions. When
        // the user lacks read level, both columns project null for every row. Gesamtpreis is also
        // null for Eventualposition rows, while Einzelpreis is not.
        var preiseAnzeigen = (await _rechtService.LoadRechtByIdAsync(Recht.Projekt_Vorgangsanzeige_Tab_Preise_Anzeigen)).Level >= RechtLevel.Lesen;

        // Column 8 is filled only for PosSaKZ "P", as PosAZt, a space and PosAztEh. Column 9 uses
        // PosZsKZ when PosSaSZ is "A": Gefallen, Bedarf and Kurztext map to the matching Angebot
        // variant, and any other value maps to Angebot. Otherwise the sub-status maps to
        // Nebenangebot, Unbestimmt, Gestrichen or Alternativ, and any other value maps to null.
        var result = new DtoColumnDefinitionsContainerProjekt();
        // Menge, Einheit and Einzelpreis are null for Titel and Bedarfsposition rows. A
        // Stammposition takes PosAufmMenge as its Menge and PosArtNr as its Einheit. Aufmaß is
        // filled only for ALPositionsArt.Position. The text column is PosText1 for Titel rows and
        // PosLText255 for Bedarfs and Stammpositionen. Other rows get PosText1 plus a line break
        // and PosText2 when that is not empty.
        result.Definitions = new DtoColumnDefinitionPositionBase<Position, DtoVorgangPositionProjekt>[]
        {
            new DtoColumnDefinitionPosition<Position, DtoVorgangPositionProjekt, string>
            {
                // The number joins title, number and sub-number with dots and skips empty parts.
                // Example: PosTitel "2", PosNr "10", PosUNr empty gives "2.10"; PosTitel empty,
                // PosNr "10", PosUNr "a" gives "10.a".
                ColumnId = 1,
                Name = "#",
                Entity = nameof(DtoVorgangPositionProjekt.PositionNummer),
                DestinationExpression = d => d.PositionNummer,
                ValueExpression = p => (string.IsNullOrEmpty(p.PosTitel) ? "" : p.PosTitel + ".") + p.PosNr + (string.IsNullOrEmpty(p.PosUNr) ? "" : "." + p.PosUNr)
            },
            new DtoColumnDefinitionPosition<Position, DtoVorgangPositionProjekt, double?>
            {
                ColumnId = 2,
                Name = "Menge",
                Entity = nameof(DtoVorgangPositionProjekt.Menge),
                DestinationExpression = p => p.Menge,
                ValueExpression = p => p.PosSaKZ == ALPositionsArt.Titel || p.PosSaKZ == ALPositionsArt.Bedarfsposition ? (double?)null : p.PosSaKZ == ALPositionsArt.Stammposition ? p.PosAufmMenge : p.PosMenge
            },
            new DtoColumnDefinitionPosition<Position, DtoVorgangPositionProjekt, string>
            {
                ColumnId = 3,
                Name = "Einheit",
                Entity = nameof(DtoVorgangPositionProjekt.Einheit),
                DestinationExpression = p => p.Einheit,
                ValueExpression = p => p.PosSaKZ == ALPositionsArt.Titel || p.PosSaKZ == ALPositionsArt.Bedarfsposition ? null : p.PosSaKZ == ALPositionsArt.Stammposition ? p.PosArtNr : p.PosEinh
            },
            new DtoColumnDefinitionPosition<Position, DtoVorgangPositionProjekt, double?>
            {
                ColumnId = 4,
                Name = "Aufmaß",
                Entity = nameof(DtoVorgangPositionProjekt.Aufmassmenge),
                DestinationExpression = d => d.Aufmassmenge,
                ValueExpression = p => p.PosSaKZ == ALPositionsArt.Position ? p.PosAufmMenge : null,
            },
            new DtoColumnDefinitionPosition<Position, DtoVorgangPositionProjekt, string>
            {
                ColumnId = 5,
                Name = "Titel-/Positionstext",
                Entity = nameof(DtoVorgangPositionProjekt.Text),
                DestinationExpression = d => d.Text,
                ValueExpression = p => p.PosSaKZ == ALPositionsArt.Titel ? p.PosText1 : p.PosSaKZ == ALPositionsArt.Bedarfsposition || p.PosSaKZ == ALPositionsArt.Stammposition ? p.PosLText255 : p.PosText1 + (string.IsNullOrEmpty(p.PosText2) ? string.Empty : Environment.NewLine + p.PosText2)
            },
            new DtoColumnDefinitionPosition<Position, DtoVorgangPositionProjekt, double?>
            {
                ColumnId = 6,
                Name = "Einzelpreis",
                Entity = nameof(DtoVorgangPositionProjekt.Einzelpreis),
                DestinationExpression = d => d.Einzelpreis,
                ValueExpression = p => preiseAnzeigen ? p.PosSaKZ == ALPositionsArt.Titel || p.PosSaKZ == ALPositionsArt.Bedarfsposition ? (double?)null : p.PosEP : null
            },
            new DtoColumnDefinitionPosition<Position, DtoVorgangPositionProjekt, double?>
            {
                ColumnId = 7,
                Name = "Gesamtpreis",
                Entity = nameof(DtoVorgangPositionProjekt.Gesamtpreis),
                DestinationExpression = d => d.Gesamtpreis,
                ValueExpression = p => preiseAnzeigen ? p.PosSaKZ == ALPositionsArt.Titel || p.PosSaKZ == ALPositionsArt.Bedarfsposition || p.PosSaSZ == ALPositionsStatusSubzeile.Eventualposition ? (double?)null : p.PosGP : null,
            },
            new DtoColumnDefinitionPosition<Position, DtoVorgangPositionProjekt, string>
            {
                ColumnId = 8,
                Name = "Arbeitszeit",
                Entity = nameof(DtoVorgangPositionProjekt.Arbeitszeit),
                DestinationExpression = d => d.Arbeitszeit,
                ValueExpression = p => (p.PosSaKZ == "P" ? p.PosAZt + " " + p.PosAztEh : null)
            },
            new DtoColumnDefinitionPosition<Position, DtoVorgangPositionProjekt, PosPositionKennzeichen?>
            {
                ColumnId = 9,
                Name = "Positionskennzeichen",
                Entity = nameof(DtoVorgangPositionProjekt.PositionKennzeichen),
                DestinationExpression = d => d.PositionKennzeichen,
                ValueExpression = p => p.PosSaSZ == "A" ? p.PosZsKZ == PosBearbeitungsstatus.Gefallen ? PosPositionKennzeichen.Angebot_Verzicht : p.PosZsKZ == PosBearbeitungsstatus.Bedarf ? PosPositionKennzeichen.Angebot_Bedarf : p.PosZsKZ == PosBearbeitungsstatus.Kurztext ? PosPositionKennzeichen.Angebot_Info_Kurztext : PosPositionKennzeichen.Angebot :
                                p.PosSaSZ == ALPositionsStatusSubzeile.Nebenangebot ? PosPositionKennzeichen.Nebenangebot :
                                p.PosSaSZ == ALPositionsStatusSubzeile.Unbestimmt ? PosPositionKennzeichen.Unbestimmt :
                                p.PosSaSZ == ALPositionsStatusSubzeile.Gestrichen ? PosPositionKennzeichen.Gestrichen :
                                p.PosSaSZ == ALPositionsStatusSubzeile.Alternativ ? PosPositionKennzeichen.Alternativ :
                                null
            }
        };

        // A new container is returned on every call, and the price flag is fixed inside its
        // expressions.
        return result;
    }

    /// <summary>
    /// Built once through the lazy static property; none of these columns depend on the user.
    /// </summary>
    private DtoColumnDefinitionsContainerRegieZuProjekt GetRegieZuProjektColumnDefinitions()
    {
        var result = new DtoColumnDefinitionsContainerRegieZuProjekt();
        result.Definitions = new DtoColumnDefinitionRegieZuProjektBase[]
        {
            new DtoColumnDefinitionRegieZuProjekt<string>
            {
                // The Nummer column and the default sort both use the Regie's own ProjNr. Status
                // falls back to Abschluss when AuftragStatus is null. Lieferadresse takes
                // BauherrenAdresse, mapped by the MapAdresse registration in
                // LoadRegieauftraegeAsync.
                ColumnId = 1,
                Name = "Nummer",
                Entity = nameof(DtoRegieZuProjekt.Nummer),
                DestinationExpression = d => d.Nummer,
                ValueExpression = r => r.ProjNr,
            },
            new DtoColumnDefinitionRegieZuProjekt<DateTime>
            {
                ColumnId = 2,
                Name = "Datum",
                Entity = nameof(DtoRegieZuProjekt.Datum),
                DestinationExpression = d => d.Datum,
                ValueExpression = r => r.CreateDate!.Value,
            },
            new DtoColumnDefinitionRegieZuProjekt<string>
            {
                ColumnId = 3,
                Name = "Betreff",
                Entity = nameof(DtoRegieZuProjekt.Betreff),
                DestinationExpression = d => d.Betreff,
                ValueExpression = r => r.ProjBezeichnung,
            },
            new DtoColumnDefinitionRegieZuProjekt<Model.Entities.Adressen.AdrAdressen, DtoAdresse>
            {
                ColumnId = 4,
                Name = "Lieferadresse",
                Entity = nameof(DtoRegieZuProjekt.LieferAdresse),
                DestinationExpression = d => d.LieferAdresse,
                ValueExpression = r => r.BauherrenAdresse,
            },
            new DtoColumnDefinitionRegieZuProjekt<RegieHauptStatus>
            {
                ColumnId = 5,
                Name = "Status",
                Entity = nameof(DtoRegieZuProjekt.Status),
                DestinationExpression = d => d.Status,
                ValueExpression = r => r.AuftragStatus ?? RegieHauptStatus.Abschluss
            },
        };

        return result;
    }

    private DtoColumnDefinitionsContainerNachtrag GetNachtragColumnDefintions()
    {
        var result = new DtoColumnDefinitionsContainerNachtrag();
        // Wert sums PosGP over the project's positions whose PosSaNT equals this Nachtrag number.
        // A position counts if it is "P", or "Z" with PosZsKZ P, N or E, or "Z" with PosZsKZ "A"
        // and a PosSaSZ other than "U". A null PosGP counts as 0. Example: P at 100, Z/A/U at 50
        // and Z/N at 20 give 120.
        result.Definitions = new DtoColumnDefinitionNachtragBase[]
        {
            new DtoColumnDefinitionNachtrag<int>
            {
                // The Nummer column and the default sort in LoadNachtraegeAsync both use the
                // Nachtrag number.
                ColumnId = 1,
                Name = "Nachtragsnr.",
                Entity = nameof(DtoNachtrag.Nummer),
                DestinationExpression = d => d.Nummer,
                ValueExpression = r => r.Nachtrag,
            },
            new DtoColumnDefinitionNachtrag<string>
            {
                ColumnId = 2,
                Name = "Beschreibung",
                Entity = nameof(DtoNachtrag.Beschreibung),
                DestinationExpression = d => d.Beschreibung,
                ValueExpression = r => r.Bemerkung,
            },
            new DtoColumnDefinitionNachtrag<NachtragStatus>
            {
                ColumnId = 3,
                Name = "Status",
                Entity = nameof(DtoNachtrag.Status),
                DestinationExpression = d => d.Status,
                ValueExpression = r => r.Status,
            },
            new DtoColumnDefinitionNachtrag<decimal>
            {
                ColumnId = 4,
                Name = "Wert",
                Entity = nameof(DtoNachtrag.Wert),
                DestinationExpression = d => d.Wert,
                ValueExpression = r => r.Projekt.Positionen.Where(p => p.PosSaNT == r.Nachtrag && (p.PosSaKZ == "P" || (p.PosSaKZ == "Z" && (p.PosZsKZ == "P" || p.PosZsKZ == "N" || p.PosZsKZ == "E")) || (p.PosSaKZ == "Z" && p.PosZsKZ == "A" && p.PosSaSZ != "U"))).Sum(p => (decimal)(p.PosGP ?? 0)),
            },
            new DtoColumnDefinitionNachtrag<DateTime?>
            {
                ColumnId = 5,
                Name = "Erfasst am",
                Entity = nameof(DtoNachtrag.Erfasst),
                DestinationExpression = d => d.Erfasst,
                ValueExpression = r => r.DatumErfasst,
            },
            new DtoColumnDefinitionNachtrag<DateTime?>
            {
                ColumnId = 6,
                Name = "Beauftragt am",
                Entity = nameof(DtoNachtrag.Beauftragt),
                DestinationExpression = d => d.Beauftragt,
                ValueExpression = r => r.DatumBeauftragt,
            },
            new DtoColumnDefinitionNachtrag<string>
            {
                ColumnId = 7,
                Name = "Hinweis",
                Entity = nameof(DtoNachtrag.Hinweis),
                DestinationExpression = d => d.Hinweis,
                ValueExpression = r => r.Hinweis,
            }
        };

        // The property caches this container statically, so the method runs at most once per
        // process unless two first reads overlap.
        return result;
    }

    #endregion

    #region "Helper"

    /// <summary>
    /// Returns a query that has not yet run. The callers add a projection, an Any or a Select;
    /// every project read in this class goes through here, so the restrictions always apply.
    /// </summary>
    private async Task<IQueryable<Projekt>> GetDefaultQueryAsync(IEnumerable<string> projektNummern)
    {
        _logger.LogTrace("{Method} ({projektNummern})", nameof(GetDefaultQueryAsync), projektNummern);

        // EF translates Contains into an IN list; an empty input sequence matches no project.
        IQueryable<Projekt> query = _ctx.Projekt.Where(p => projektNummern.Contains(p.ProjNr));

        // A null result means the user has no project restriction, and the query stays as it is.
        var beschraenkungProjektzugriff = await _rechtService.ErzeugeBeschraenkterProjektzugriffAsync();
        if (beschraenkungProjektzugriff != null)
        {
            query = query.Where(beschraenkungProjektzugriff);
        }

        var beschraenkungenProjektadresszugriff = await _rechtService.ErzeugeBeschraenkterProjektAdresszugriffAsync();
        if (beschraenkungenProjektadresszugriff != null)
        {
            // Each address restriction becomes its own Where, so all of them must hold. For
            // example, [r1, r2] gives query.Where(r1).Where(r2).
            query = beschraenkungenProjektadresszugriff.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
        }

        return query;
    }

    /// <summary>
    /// The Position, ProjektNachtrag and Regie queries carry no project restrictions of their own,
    /// so the list loaders and counts call this first.
    /// </summary>
    private async Task<bool> IstProjektSichtbarAsync(string vorgangNr)
    {
        var query = await GetDefaultQueryAsync(new[] { vorgangNr });
        return await query.AnyAsync();
    }

    private async Task<int> LoadPositionenAnzahlAsync(string vorgangNr)
    {
        _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadPositionenAnzahlAsync), vorgangNr);

        // A hidden project counts as 0 positions instead of throwing, so LoadAnzahlenAsync still
        // returns a complete result.
        if (!await IstProjektSichtbarAsync(vorgangNr)) return 0;

        // Uses the same "D" exclusion as LoadPositionenAsync.
        var result = await _ctx.Position
            .Where(p => p.PosProj == vorgangNr)
            .Where(p => p.PosSaSZ != "D")
            .CountAsync();

        return result;
    }

    private async Task<int> LoadAnzahlNachtraegeAsync(string vorgangNr)
    {
        _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadAnzahlNachtraegeAsync), vorgangNr);

        // Counts every Nachtrag of the project without further filtering, the same rows
        // LoadNachtraegeAsync pages over.
        if (!await IstProjektSichtbarAsync(vorgangNr)) return 0;

        var result = await _ctx.ProjektNachtrag
            .Where(n => n.ProjNr == vorgangNr)
            .CountAsync();

        return result;
    }

    private async Task<int> LoadAnzahlRegieauftraegeAsync(string vorgangNr)
    {
        _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadAnzahlRegieauftraegeAsync), vorgangNr);

        if (!await IstProjektSichtbarAsync(vorgangNr)) return 0;

        // Matches on ZuProjNr, as LoadRegieauftraegeAsync does, so the count fits the Regie list.
        var result = await _ctx.Regie
            .Where(n => n.ZuProjNr == vorgangNr)
            .CountAsync();

        return result;
    }

    #endregion
}
