/*
 * Serves the display of one maintenance order (Wartungsauftrag) and its positions, addresses,
 * counts and details. Every lookup of orders starts from GetDefaultQueryAsync, which filters
 * RegieWartung by number and then adds the address restrictions that IRechtService returns, so all
 * methods see only orders the caller may see. Position lists are built from a table of column
 * definitions, which holds both the mapping and the sorting. The table is built once per process
 * for each state of the unit-price right and kept in two static fields. The count and address
 * methods use the same order filter as the list methods, and the counts of related documents come
 * from the sibling display services.
 */
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model.Entities.Position;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using PosPositionKennzeichen = Alvedor.Api.Model.Values.PosPositionKennzeichen;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige;

/// <summary>
/// Implements IVorgangAnzeigeWartungService for maintenance orders. Its instance fields only hold
/// injected services, while the two static column caches are shared by all instances.
/// </summary>
internal class VorgangAnzeigeWartungV2Service : IVorgangAnzeigeWartungService
{
    private readonly ILogger<VorgangAnzeigeWartungV2Service> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IRechtService _rechtService;
    private readonly IAdresseService _adresseService;
    private readonly IVorgangAnzeigeHelperService _vorgangAnzeigeHelperService;
    private readonly IVorgangAnzeigeBestellungService _vorgangAnzeigeBestellungService;
    private readonly IVorgangAnzeigeAngebotService _vorgangAnzeigeAngebotService;
    private readonly IVorgangAnzeigeRechnungService _vorgangAnzeigeRechnungService;
    private readonly IVorgangAnzeigeMontageauftragService _vorgangAnzeigeMontageauftragService;
    private readonly IVorgangAnzeigeEingangsrechnungService _vorgangAnzeigeEingangsrechnungService;
    private readonly IVorgangAnzeigeKalkulationUebersichtService _vorgangAnzeigeKalkulationUebersichtService;
    /// <summary>
    /// Cached column table for callers who may read unit prices; built on first use by
    /// GetPositionColumnDefinitions and never rebuilt.
    /// </summary>
    private static DtoColumnDefinitionsContainerWartung? _columnDefinitions;
    /// <summary>
    /// Cached column table for callers without the unit-price right; its price columns always yield
    /// null.
    /// </summary>
    private static DtoColumnDefinitionsContainerWartung? _columnDefinitionsOhnePreise;

    public VorgangAnzeigeWartungV2Service(
        ILogger<VorgangAnzeigeWartungV2Service> logger,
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
        IVorgangAnzeigeKalkulationUebersichtService vorgangAnzeigeKalkulationUebersichtService
    )
    {
        // The constructor only stores the injected services; it does no work and no checks.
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

    public async Task<IEnumerable<DtoAdresseDetailsRolle>> LoadAdressenAsync(string vorgangNr)
    {
        // Right check for the address view comes first, so an unauthorised caller gets the
        // exception from EnsureZugriffAsync before any query runs.
        _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadAdressenAsync), vorgangNr);
        await _rechtService.EnsureZugriffAsync(Recht.RegiewesenRegieauftragAdressen, RechtLevel.Lesen);
        
        // The default query already carries the address restrictions, so an order the caller may
        // not see behaves exactly like a missing one below.
        var query = await GetDefaultQueryAsync([vorgangNr]);
        // First tries a single plant (Anlagenart.Einzel): the order must be a maintenance order
        // created manually or from an interval, and it is joined to WartungAnlagen by plant
        // number. The order's own address fields and the plant's role short codes are projected,
        // with null codes turned into empty strings.
        var anlageAdresskuerzel = await (from regie in query
                where regie.Wartung == true &&
                      (regie.Herkunft == Model.Values.Wartungswesen.Herkunft.Manuell || regie.Herkunft == Model.Values.Wartungswesen.Herkunft.AusIntervall) &&
                      regie.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Einzel
                join anlage in _ctx.WartungAnlagen on regie.Anlagennummer equals anlage.AnlagenNr
                select new RegieWartungAnlage { Regie = regie, Anlage = anlage })
            .Select(a => new
            {
                AnlageNr = a.Regie.Anlagennummer,
                Projekt = a.Regie.BauHrAdr,
                Kommission = a.Regie.RechAdr,
                Rechnung = a.Regie.ProjAdr,
                Anlage = a.Anlage.AdresseAnlageKuerzel ?? string.Empty,
                AnlageEigentuemer = a.Anlage.AdresseEigentuemerKuerzel ?? string.Empty,
                AnlageHausmeister = a.Anlage.AdresseHausmeisterKuerzel ?? string.Empty,
                AnlageMieter = a.Anlage.AdresseMieterKuerzel ?? string.Empty,
                AnlageHausverwalter = a.Anlage.AdresseHausverwalterKuerzel ?? string.Empty,
                AnlagePaechter = a.Anlage.AdressePaechterKuerzel ?? string.Empty,
                AnlageRechnung = a.Anlage.AdresseRechnungKuerzel ?? string.Empty,
            })
            .FirstOrDefaultAsync();

        // Holds every address number to load; it may collect empty and repeated entries, which are
        // removed further down.
        List<string?> adrNrGes = new List<string?>();
        List<Adresszuordnung> zusatzAdressen;

        if (anlageAdresskuerzel != null)
        {
            // Extra role assignments of the single plant, with the role name taken from the linked
            // role; rows without an address number are left out.
            zusatzAdressen = await (from a in _ctx.WartungAdresszuordnungen
                where a.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Einzel && a.AnlagenNr == anlageAdresskuerzel.AnlageNr
                where !string.IsNullOrEmpty(a.AdrNrGes)
                select new Adresszuordnung
                {
                    AdrNrGes = a.AdrNrGes,
                    Rolle = a.Rolle.Rolle
                }).ToListAsync();
        }
        else
        {
            // Fallback when no single plant was found: the same filter, but for group plants,
            // joined to WartungGruppenanlagen.
            var regie = query
                .Where(a => a.Wartung == true &&
                            (a.Herkunft == Model.Values.Wartungswesen.Herkunft.Manuell || a.Herkunft == Model.Values.Wartungswesen.Herkunft.AusIntervall) &&
                            a.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Gruppe);
            
            anlageAdresskuerzel = await (from r in regie
                join anlage in _ctx.WartungGruppenanlagen on r.Anlagennummer equals anlage.AnlagenNr
                select new RegieWartungAnlage { Regie = r, Anlage = anlage })
                .Select(a => new
                {
                    AnlageNr = a.Regie.Anlagennummer,
                    Projekt = a.Regie.BauHrAdr,
                    Kommission = a.Regie.RechAdr,
                    Rechnung = a.Regie.ProjAdr,
                    Anlage = a.Anlage.AdresseAnlageKuerzel ?? string.Empty,
                    AnlageEigentuemer = a.Anlage.AdresseEigentuemerKuerzel ?? string.Empty,
                    AnlageHausmeister = a.Anlage.AdresseHausmeisterKuerzel ?? string.Empty,
                    AnlageMieter = a.Anlage.AdresseMieterKuerzel ?? string.Empty,
                    AnlageHausverwalter = a.Anlage.AdresseHausverwalterKuerzel ?? string.Empty,
                    AnlagePaechter = a.Anlage.AdressePaechterKuerzel ?? string.Empty,
                    AnlageRechnung = a.Anlage.AdresseRechnungKuerzel ?? string.Empty
                })
                .FirstOrDefaultAsync();

            // Neither a single nor a group plant matched, which also covers orders of other
            // origins and orders hidden by the restrictions, so the call fails here.
            if (anlageAdresskuerzel == null)
            {
                throw new AlvedorDataException($"Es wurde kein Wartungsauftrag \"{vorgangNr}\" gefunden.");
            }
            
            // Extra role assignments of the group plant, filtered the same way as for single
            // plants.
            zusatzAdressen = await (from a in _ctx.WartungAdresszuordnungen
                where a.Anlagenart == Model.Values.Wartungswesen.Anlagenart.Gruppe && a.AnlagenNr == anlageAdresskuerzel.AnlageNr
                where !string.IsNullOrEmpty(a.AdrNrGes)
                select new Adresszuordnung
                {
                    AdrNrGes = a.AdrNrGes,
                    Rolle = a.Rolle.Rolle
                }).ToListAsync();
        }

        // The ten fixed address fields of the order and the plant are added first, then the extra
        // assignments.
        adrNrGes.AddRange(new[]
        {
            anlageAdresskuerzel.Projekt,
            anlageAdresskuerzel.Kommission,
            anlageAdresskuerzel.Rechnung,
            anlageAdresskuerzel.Anlage,
            anlageAdresskuerzel.AnlageEigentuemer,
            anlageAdresskuerzel.AnlageHausmeister,
            anlageAdresskuerzel.AnlageMieter,
            anlageAdresskuerzel.AnlageHausverwalter,
            anlageAdresskuerzel.AnlagePaechter,
            anlageAdresskuerzel.AnlageRechnung
        });

        adrNrGes.AddRange(zusatzAdressen.Select(a => a.AdrNrGes));

        // Empty numbers are dropped and repeats merged. Example: Projekt "A1", Kommission "A1",
        // Anlage "" and one extra "B2" give ["A1", "B2"], so each address is loaded once.
        adrNrGes = adrNrGes.Where(a => !string.IsNullOrEmpty(a)).Distinct().ToList();

        // With no numbers left, the method returns an empty result without calling the address
        // service.
        if (!adrNrGes.Any())
        {
            return Array.Empty<DtoAdresseDetailsRolle>();
        }

        // Loads the details of all collected addresses in one call; the rows are then matched back
        // to their roles by number.
        var adressen = (await _adresseService.LoadAdressenDetailsAsync(adrNrGes)).ToList();

        // The output keeps this fixed role order, followed by the extra assignments. An address
        // number used in several roles gives one entry per role, because each GetAdresse call
        // labels the address with its own role text.
        var adressRolleZuordnung = new List<DtoAdresseDetailsRolle?>
        {
            _vorgangAnzeigeHelperService.GetAdresse(adressen, anlageAdresskuerzel.Projekt, "Projekt"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, anlageAdresskuerzel.Kommission, "Kommission"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, anlageAdresskuerzel.Rechnung, "Rechnung"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, anlageAdresskuerzel.Anlage, "Anlage"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, anlageAdresskuerzel.AnlageEigentuemer, "Eigentümer (Anlage, Primär)"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, anlageAdresskuerzel.AnlageMieter, "Mieter (Anlage, Primär)"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, anlageAdresskuerzel.AnlageHausverwalter, "Hausverwalter (Anlage, Primär)"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, anlageAdresskuerzel.AnlageHausmeister, "Hausmeister (Anlage, Primär)"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, anlageAdresskuerzel.AnlagePaechter, "Pächter (Anlage, Primär)"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, anlageAdresskuerzel.AnlageRechnung, "Rechnung (Anlage, Primär)")
        };
        // Each extra assignment keeps the role name read from the database as its label.
        adressRolleZuordnung.AddRange(zusatzAdressen.Select(adrNrGes => _vorgangAnzeigeHelperService.GetAdresse(adressen, adrNrGes.AdrNrGes, adrNrGes.Rolle)));

        // Entries for which GetAdresse gave null are removed, so roles without an address do not
        // appear in the result.
        return adressRolleZuordnung.Where(a => a != null).Select(a => a!);
    }

    public async Task<IEnumerable<string>> ValidateAsync(IEnumerable<string> wartungauftragNummern)
    {
        // Returns the subset of the given order numbers that exist and are visible to the caller.
        _logger.LogTrace("{Method} ({wartungauftragNummern})", nameof(ValidateAsync), wartungauftragNummern);
        
        var recht = await _rechtService.LoadRechtByIdAsync(Recht.WartungsplanungWartungsauftrag);

        // Without read access the method returns an empty list instead of throwing, so the caller
        // sees no order as valid.
        if (recht.Level < RechtLevel.Lesen)
        {
            return Array.Empty<string>();
        }

        // Numbers that are unknown or filtered out by restrictions drop out. Example: ["W1", "W2"]
        // with W2 hidden gives ["W1"].
        return await (await GetDefaultQueryAsync(wartungauftragNummern)).Select(w => w.ProjNr).ToListAsync();
    }

    public async Task<IEnumerable<string>> ValidateAnlagenAsync(IEnumerable<string> anlagenNummern)
    {
        // Same pattern as ValidateAsync, but for single plants and checked against the plant
        // right.
        _logger.LogTrace("{Method} ({anlagenNummern})", nameof(ValidateAnlagenAsync), anlagenNummern);
        
        var recht = await _rechtService.LoadRechtByIdAsync(Recht.WartungsplanungAnlagen);

        if (recht.Level < RechtLevel.Lesen)
        {
            return Array.Empty<string>();
        }

        // Each restriction from the rights service is added as a further Where, so a plant must
        // meet all of them; a null result means no restriction.
        var query = _ctx.WartungAnlagen.Where(r => anlagenNummern.Contains(r.AnlagenNr));
        var queryBeschraenkungen = await _rechtService.ErzeugeBeschraenkterAdresszugriffWartungAsync<WartungAnlage>();
        if (queryBeschraenkungen != null)
        {
            query = queryBeschraenkungen.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
        }

        return await query.Select(w => w.AnlagenNr).ToListAsync();
    }

    public async Task<IEnumerable<string>> ValidateGruppenAnlagenAsync(IEnumerable<string> anlagenNummern)
    {
        // Same checks as ValidateAnlagenAsync, applied to group plants.
        _logger.LogTrace("{Method} ({anlagenNummern})", nameof(ValidateGruppenAnlagenAsync), anlagenNummern);
        
        var recht = await _rechtService.LoadRechtByIdAsync(Recht.WartungsplanungAnlagen);

        if (recht.Level < RechtLevel.Lesen)
        {
            return Array.Empty<string>();
        }

        // Restrictions are built for WartungGruppenanlage, so they match this entity type.
        var query = _ctx.WartungGruppenanlagen.Where(r => anlagenNummern.Contains(r.AnlagenNr));
        var queryBeschraenkungen = await _rechtService.ErzeugeBeschraenkterAdresszugriffWartungAsync<WartungGruppenanlage>();
        if (queryBeschraenkungen != null)
        {
            query = queryBeschraenkungen.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
        }

        return await query.Select(w => w.AnlagenNr).ToListAsync();
    }

    public async Task<IEnumerable<string>> ValidateRahmenAnlagenAsync(IEnumerable<string> anlagenNummern)
    {
        // Same checks as ValidateAnlagenAsync, applied to framework plants (Rahmenanlagen).
        _logger.LogTrace("{Method} ({anlagenNummern})", nameof(ValidateRahmenAnlagenAsync), anlagenNummern);
        
        var recht = await _rechtService.LoadRechtByIdAsync(Recht.WartungsplanungAnlagen);

        if (recht.Level < RechtLevel.Lesen)
        {
            return Array.Empty<string>();
        }

        // Restrictions are built for WartungRahmenanlage and chained the same way as above.
        var query = _ctx.WartungRahmenanlagen.Where(r => anlagenNummern.Contains(r.AnlagenNr));
        var queryBeschraenkungen = await _rechtService.ErzeugeBeschraenkterAdresszugriffWartungAsync<WartungRahmenanlage>();
        if (queryBeschraenkungen != null)
        {
            query = queryBeschraenkungen.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
        }

        return await query.Select(w => w.AnlagenNr).ToListAsync();
    }

    public DtoColumnDefinitionsContainerBase PositionColumnDefinitionsContainer
    {
        get
        {
            _logger.LogTrace("{Method}", nameof(PositionColumnDefinitionsContainer));
            // Blocks the calling thread until the right check and the cache lookup finish, then
            // returns the cached column table that fits the caller's price right.
            return GetPositionColumnDefinitions().GetAwaiter().GetResult();
        }
    }

    public async Task<DtoVorgangAnzahlen> LoadAnzahlenAsync(string vorgangNr)
    {
        _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadAnzahlenAsync), vorgangNr);
        // The counts are fetched one after another, and each await finishes before the next query
        // starts. Positionen uses the local count, which applies the same filter as
        // LoadPositionenAsync.
        return new DtoVorgangAnzahlen
        {
            Bestellungen = await _vorgangAnzeigeBestellungService.LoadAnzahlAsync(ErgebnisArt.Wartung, vorgangNr),
            Angebote = await _vorgangAnzeigeAngebotService.LoadAnzahlAsync(ErgebnisArt.Wartung, vorgangNr),
            Rechnungen = await _vorgangAnzeigeRechnungService.LoadAnzahlAsync(ErgebnisArt.Wartung, vorgangNr),
            Montageauftraege = await _vorgangAnzeigeMontageauftragService.LoadAnzahlAsync(ErgebnisArt.Wartung, vorgangNr),
            Eingangsrechnungen = await _vorgangAnzeigeEingangsrechnungService.LoadAnzahlAsync(ErgebnisArt.Wartung, vorgangNr),
            Positionen = await LoadPositionenAnzahlAsync(vorgangNr)
        };
    }

    public IDictionary<Herkunft, string> GetHerkunftLookup()
    {
        // Builds a new dictionary on each call that maps each origin value to its display text.
        return new Dictionary<Herkunft, string>
        {
            { Herkunft.AusIntervall, "Aus Intervall" },
            { Herkunft.Manuell, "Manuell"},
            { Herkunft.AusVertrag, "Aus Vertrag" },
        };
    }

    public IDictionary<HerkunftArt, string> GetHerkunftArtLookup()
    {
        // Builds a new dictionary on each call that maps each creation type to its display text.
        return new Dictionary<HerkunftArt, string>
        {
            { HerkunftArt.Automatisch, "Automatisch" },
            { HerkunftArt.Manuell, "Manuell"}
        };
    }

    public async Task<DtoDetailsBase> LoadDetailsAsync(string vorgangNr)
    {
        _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadDetailsAsync), vorgangNr);
        await _rechtService.EnsureZugriffAsync(Recht.WartungsplanungWartungsauftrag, RechtLevel.Lesen);

        // The mapping is built per call and used only for the query projection below, so every
        // mapped member must be something EF can translate.
        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapAbteilung();
            cfg.MapKategorie();

            // A null AuftragStatus is shown as Angelegt. KalkulationUebersicht is ignored here
            // because a separate service fills it after the query.
            cfg.CreateMap<RegieWartung, DtoDetailsWartung>()
                .ForMember(d => d.Nummer, opt => opt.MapFrom(p => p.ProjNr))
                .ForMember(d => d.Betreff, opt => opt.MapFrom(p => p.ProjBezeichnung))
                .ForMember(d => d.Status, opt => opt.MapFrom(p => p.AuftragStatus ?? Model.Values.RegieHauptStatus.Angelegt))
                .ForMember(d => d.Sachbearbeiter, opt => opt.MapFrom(p => p.SachBearb))
                .ForMember(d => d.ZuProjekt, opt => opt.MapFrom(p => p.ZuProjNr))
                .ForMember(d => d.AnlageNr, opt => opt.MapFrom(p => p.Anlagennummer))
                .ForMember(d => d.AnlageArt, opt => opt.MapFrom(p => p.Anlagenart))
                .ForMember(d => d.Herkunft, opt => opt.MapFrom(p => p.Herkunft))
                .ForMember(d => d.ErzeugungArt, opt => opt.MapFrom(p => p.Herkunftsart))
                .ForMember(d => d.InfoFuerMonteur, opt => opt.MapFrom(p => p.InfoFuerMonteur))
                .ForMember(d => d.Detailbeschreibung, opt => opt.MapFrom(p => p.Detailbeschreibung))
                .ForMember(d => d.DetailsNachunternehmer, opt => opt.MapFrom(p => p.NachUnternehmerLeistungstext))
                .ForMember(d => d.KalkulationUebersicht, opt => opt.Ignore());
        });

        // Projects straight from the restricted order query; only the first match is used.
        var wartungInfo = await (await GetDefaultQueryAsync(new[] { vorgangNr }))
            .ProjectTo<DtoDetailsWartung>(mapper)
            .FirstOrDefaultAsync();

        // A missing order and an order blocked by the restrictions both yield null, which is why
        // the message names both cases.
        if (wartungInfo == null)
        {
            throw new AlvedorDataException($"Der Vorgang \"{vorgangNr}\" wurde nicht gefunden, oder der Wartungsauftrag darf nicht angezeigt werden.");
        }

        // The plant name is loaded after the projection, from the plant table that matches
        // AnlageArt.
        wartungInfo.AnlageBezeichnung = await LoadAnlageBezeichnung(wartungInfo.AnlageNr, wartungInfo.AnlageArt);
        // Fills the calculation summary that the mapping skipped.
        wartungInfo.KalkulationUebersicht = await _vorgangAnzeigeKalkulationUebersichtService.LoadRegieUebersichtAsync(vorgangNr);
        return wartungInfo;
    }

    public async Task<IEnumerable<DtoVorgangPosition>> LoadPositionenAsync(DtoVorgangFilter filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadPositionenAsync), filter);
        await _rechtService.EnsureZugriffAsync(Recht.WartungsplanungWartungsauftrag, RechtLevel.Lesen);

        // The cast holds because GetPositionColumnDefinitions only ever returns a
        // DtoColumnDefinitionsContainerWartung.
        var columnDefinitions = ((DtoColumnDefinitionsContainerWartung)PositionColumnDefinitionsContainer).Definitions;

        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            // Each column definition adds its own member mapping, so the projected position
            // contains exactly the columns in the table.
            var map = cfg.CreateMap<RegiePos, DtoVorgangPositionWartung>();

            foreach (var columnDefinition in columnDefinitions)
            {
                ((DtoColumnDefinitionPositionBase<RegiePos, DtoVorgangPositionWartung>)columnDefinition).Map(map);
            }

            // SubHeader is true for rows whose PosSaKZ is "T" and null for all others.
            map.ForMember(d => d.SubHeader, e =>
            {
                e.MapFrom(d =>
                    d.PosSaKZ == "T" ? true : (bool?)null
                );
            });
        });

        // The positions are tied to the restricted order query, so the positions of an order the
        // caller may not see come back as an empty list rather than an error.
        var wartungauftraege = await GetDefaultQueryAsync(new[] { filter.VorgangNr });
        // Rows with PosSaSZ "D" are never listed. LoadPositionenAnzahlAsync applies the same three
        // filters, so both methods must be changed together.
        var query = _ctx.RegiePos
            .Where(p => p.PosProj == filter.VorgangNr)
            .Where(p => p.PosSaSZ != "D")
            .Where(p => wartungauftraege.Any(w => w.ProjNr == p.PosProj));

        // Default order is PosKey, which also gives Skip/Take a stable order when no sorting is
        // requested.
        IQueryable<RegiePos> queryOrder = query.OrderBy(p => p.PosKey);
        if (filter.Sortierung != null)
        {
            // Looks up the column by the requested ColumnId; an unknown id falls back to PosKey
            // instead of failing.
            var columnDefintion = (DtoColumnDefinitionWartungBase?)columnDefinitions.FirstOrDefault(c => c.ColumnId == filter.Sortierung.ColumnId);
            queryOrder = columnDefintion == null ? query.OrderBy(p => p.PosKey) : columnDefintion.AddSorting(query, filter.Sortierung.Sortierung);
        }

        // Paging happens in the database after sorting. Example: Offset 20 and Count 10 return
        // rows 21 to 30 of the sorted list.
        var entities = await queryOrder
            .Skip(filter.Offset)
            .Take(filter.Count)
            .ProjectTo<DtoVorgangPositionWartung>(mapper)
            .ToListAsync();
        
        return entities;
    }

    private async Task<string> LoadAnlageBezeichnung(string anlagenNr, Anlagenart anlagenart)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {anlagenart})", nameof(LoadAnlageBezeichnung), anlagenNr, anlagenart);

        // Only Einzel and Gruppe have a table to look in; any other plant type, or a plant number
        // with no row, yields null.
        var bezeichnung = (anlagenart switch
        {
            Anlagenart.Einzel =>  (await _ctx.WartungAnlagen.FirstOrDefaultAsync(w => w.AnlagenNr == anlagenNr) as AnlageBase),
            Anlagenart.Gruppe =>  (await _ctx.WartungGruppenanlagen.FirstOrDefaultAsync(w => w.AnlagenNr == anlagenNr) as AnlageBase),
            _ => (AnlageBase?)null,
        })?.Bezeichnung;
        // A missing name is returned as an empty string, never as null.
        return bezeichnung ?? string.Empty;
    }

    private async Task<IQueryable<RegieWartung>> GetDefaultQueryAsync(IEnumerable<string> wartungauftragNummern)
    {
        _logger.LogTrace("{Method} ({wartungauftragNummern})", nameof(GetDefaultQueryAsync), wartungauftragNummern);
        
        // Shared base query: it filters by the given numbers and stays unexecuted, so callers can
        // add filters or joins that run in one database query.
        var query = _ctx.RegieWartung.Where(r => wartungauftragNummern.Contains(r.ProjNr));
        var queryBeschraenkungen = await _rechtService.ErzeugeBeschraenkterRegieAdresszugriffAsync<RegieWartung>();
        if (queryBeschraenkungen != null)
        {
            // Each restriction is combined with AND; with null restrictions only the number filter
            // applies.
            query = queryBeschraenkungen.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
        }

        // The returned query is not executed; each caller enumerates it and so gets its own
        // database round trip.
        return query;
    }

    private async Task<int> LoadPositionenAnzahlAsync(string vorgangNr)
    {
        _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadPositionenAnzahlAsync), vorgangNr);
        var wartungauftraege = await GetDefaultQueryAsync(new[] { vorgangNr });
        // Same filters as LoadPositionenAsync, without paging, so the count matches the full list
        // the caller can page through.
        return await _ctx.RegiePos
            .Where(p => p.PosProj == vorgangNr)
            .Where(p => p.PosSaSZ != "D")
            .Where(p => wartungauftraege.Any(w => w.ProjNr == p.PosProj))
            .CountAsync();
    }

    private async Task<DtoColumnDefinitionsContainerWartung> GetPositionColumnDefinitions()
    {
        _logger.LogTrace("{Method} ()", nameof(GetPositionColumnDefinitions));
        // Price columns need at least read level on the unit-price right.
        var preiseAnzeigen = (await _rechtService.LoadRechtByIdAsync(Recht.RegiewesenPosEinzelpreis)).Level >= RechtLevel.Lesen;

        // Each cache is filled on its first request and reused after that, so both tables stay
        // fixed for the rest of the process.
        return preiseAnzeigen
            ? _columnDefinitions ??= CreatePositionColumnDefinitions(true)
            : _columnDefinitionsOhnePreise ??= CreatePositionColumnDefinitions(false);
    }

    /// <summary>
    /// preiseAnzeigen is captured into the price expressions. With false, Einzelpreis and
    /// Gesamtpreis are always null, which is why each value gets its own cache.
    /// </summary>
    private static DtoColumnDefinitionsContainerWartung CreatePositionColumnDefinitions(bool preiseAnzeigen)
    {
        // The columns switch on PosSaKZ. "T" and "B" rows have no quantity or unit, and "Z" rows
        // take PosAufmMenge and PosArtNr. Text is PosText1 for "T", PosLText255 for "B" and "Z",
        // and otherwise PosText1 with PosText2 on a new line when it is not empty. Einzelpreis
        // exists only for "P" and "Z", and Gesamtpreis only for those two when PosSaSZ is not "U".
        // Arbeitszeit appears only for "P" rows with a non-zero PosAZt, as that value, a space and
        // PosAztEh.
        return new DtoColumnDefinitionsContainerWartung
        {
            Definitions = new DtoColumnDefinitionPositionBase<RegiePos, DtoVorgangPositionWartung>[]
            {
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionWartung, string>
                {
                    // ColumnId is the key that LoadPositionenAsync matches against the requested
                    // sort column. The number joins title, number and sub-number with dots and
                    // leaves out empty parts: PosTitel "01", PosNr "0003" and an empty PosUNr give
                    // "01.0003".
                    ColumnId = 1,
                    Name = "#",
                    Entity = nameof(DtoVorgangPositionWartung.PositionNummer),
                    DestinationExpression = d => d.PositionNummer!,
                    ValueExpression = p => (!string.IsNullOrEmpty(p.PosTitel) ? p.PosTitel + "." : "") + p.PosNr + (!string.IsNullOrEmpty(p.PosUNr) ? "." + p.PosUNr : "")
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionWartung, double?>
                {
                    ColumnId = 2,
                    Name = "Menge",
                    Entity = nameof(DtoVorgangPositionWartung.Menge),
                    DestinationExpression = p => p.Menge,
                    ValueExpression = p => p.PosSaKZ == "T" ||
                                           p.PosSaKZ == "B" ? null :
                        p.PosSaKZ == "Z" ? p.PosAufmMenge :
                        p.PosMenge
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionWartung, string>
                {
                    ColumnId = 3,
                    Name = "Einheit",
                    Entity = nameof(DtoVorgangPositionWartung.Einheit),
                    DestinationExpression = d => d.Einheit,
                    ValueExpression = p => p.PosSaKZ == "T" ||
                                           p.PosSaKZ == "B" ? null :
                        p.PosSaKZ == "Z" ? p.PosArtNr :
                        p.PosEinh
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionWartung, string>
                {
                    ColumnId = 4,
                    Name = "Titel-/Positionstext",
                    Entity = nameof(DtoVorgangPositionWartung.Text),
                    DestinationExpression = d => d.Text,
                    ValueExpression = p => p.PosSaKZ == "T" ? p.PosText1 :
                        p.PosSaKZ == "B" || p.PosSaKZ == "Z" ? p.PosLText255 :
                        p.PosText1 + (string.IsNullOrEmpty(p.PosText2) ? string.Empty : "\r\n" + p.PosText2)
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionWartung, double?>
                {
                    ColumnId = 5,
                    Name = "Einzelpreis",
                    Entity = nameof(DtoVorgangPositionWartung.Einzelpreis),
                    DestinationExpression = d => d.Einzelpreis,
                    ValueExpression = p => preiseAnzeigen == false ? null :
                        p.PosSaKZ == "P" ||
                        p.PosSaKZ == "Z" ? p.PosEP :
                        null
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionWartung, double?>
                {
                    ColumnId = 6,
                    Name = "Gesamtpreis",
                    Entity = nameof(DtoVorgangPositionWartung.Gesamtpreis),
                    DestinationExpression = d => d.Gesamtpreis,
                    ValueExpression = p => preiseAnzeigen == false ? null :
                        (p.PosSaKZ == "P" ||
                         p.PosSaKZ == "Z") &&
                        p.PosSaSZ != "U" ? p.PosGP :
                        null
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionWartung, string>
                {
                    ColumnId = 7,
                    Name = "Arbeitszeit",
                    Entity = nameof(DtoVorgangPositionWartung.Arbeitszeit),
                    DestinationExpression = d => d.Arbeitszeit,
                    ValueExpression = p => p.PosSaKZ != "P" ? null :
                        p.PosAZt == null || p.PosAZt == 0 ? null :
                        p.PosAZt + " " + p.PosAztEh,
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionWartung, PosPositionKennzeichen?>
                {
                    ColumnId = 8,
                    Name = "Positionskennzeichen",
                    Entity = nameof(DtoVorgangPositionWartung.PositionKennzeichen),
                    DestinationExpression = d => d.PositionKennzeichen,
                    // RegiePos wie in der Regie-Anzeige (VorgangAnzeigeRegieService): dieselben Kennzeichen für dieselbe Kodierung
                    ValueExpression = p => p.PosSaSZ == "A" ? 
                        (
                        p.PosZsKZ == "G" ? PosPositionKennzeichen.Ganztag :
                        p.PosZsKZ == "B" ? PosPositionKennzeichen.Halbtag :
                        p.PosZsKZ == "K" ? PosPositionKennzeichen.Konjunktion :
                        PosPositionKennzeichen.Lohn
                        )
                        : p.PosSaSZ == "N" ? PosPositionKennzeichen.Material :
                        p.PosSaSZ == "U" ? PosPositionKennzeichen.Urlaub :
                        p.PosSaSZ == "D" ? PosPositionKennzeichen.Deputat :
                        p.PosSaSZ == "E" ? PosPositionKennzeichen.Eigenleistung :
                        null
                },
            }
        };
    }
    /// <summary>
    /// Projection target for the extra role assignments of a plant, holding the address number and
    /// the role name.
    /// </summary>
    private class Adresszuordnung
    {
        /// <summary>
        /// Address number of the assigned address; rows where it is empty are filtered out before
        /// this object is built.
        /// </summary>
        public string AdrNrGes { get; init; }
        /// <summary>
        /// Role name from the linked role entry; LoadAdressenAsync uses it as the label of the
        /// address.
        /// </summary>
        public string Rolle { get; init; }
    }
}
