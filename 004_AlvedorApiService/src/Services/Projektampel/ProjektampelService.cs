/*
 * Builds the Projektampel views: projects and users with counts of matching activities, a single
 * project or user with its activities, a project search, and the lookup lists for the settings UI.
 * Every activity query starts from SichtbareAktivitaetenAsync. ProjektAktivitaetenAsync or
 * BenutzerAktivitaetenAsync then narrow it by the filters in the effective settings. These stay
 * IQueryable and are embedded as subqueries into the project queries, so each result is fetched in
 * one database round trip. Detail views build an AutoMapper configuration per call, because it
 * depends on the current user's activity-type rights. Activity lists are then sorted in memory by
 * Sortiere.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Projektampel;
using Alvedor.Api.Service.Enums.Aktivitaeten;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Projektampel.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Projektampel;

/// <summary>
/// Projektampel: Projekte und Benutzer mit ihren offenen (oder fälligen) Aktivitäten nach den Filtern der Projektampel-Einstellungen.
/// Private Aktivitäten anderer sind nicht sichtbar; ohne Recht auf die Aktivitätenverwaltung nur die eigenen und die, über die man informiert ist.
/// </summary>
internal class ProjektampelService : IProjektampelService
{
    /// <summary>
    /// Upper limit on the number of projects SearchAsync returns.
    /// </summary>
    private const int MaximaleTreffer = 30;

    private readonly ILogger<ProjektampelService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IProjektampelEinstellungService _einstellungService;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IBenutzerService _benutzerService;
    private readonly IRechtService _rechtService;
    private readonly IAktivitaetenRechtService _aktivitaetenRechtService;

    public ProjektampelService(ILogger<ProjektampelService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory,
        IProjektampelEinstellungService einstellungService, IBenutzerContext benutzerContext, IBenutzerService benutzerService,
        IRechtService rechtService, IAktivitaetenRechtService aktivitaetenRechtService)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _einstellungService = einstellungService;
        _benutzerContext = benutzerContext;
        _benutzerService = benutzerService;
        _rechtService = rechtService;
        _aktivitaetenRechtService = aktivitaetenRechtService;
    }

    public async Task<IEnumerable<DtoProjektNachFilter>> LoadProjekteNachFilterAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadProjekteNachFilterAsync));

        var filter = (await _einstellungService.LoadEinstellungenAsync()).Grunddaten.ProjektFilter;
        var aktivitaeten = await ProjektAktivitaetenAsync(filter);
        // The activity query is not executed here; the Any becomes a subquery, so projects without
        // a matching visible activity are dropped.
        var projekte = FilterProjekte(_ctx.Projekt, filter).Where(p => aktivitaeten.Any(a => a.VorgangsNr == p.ProjNr));
        // With sorting by start date, the project number breaks ties so equal start dates keep a
        // fixed order.
        projekte = filter.ProjektSortierung == ProjektSortierung.Beginn ? projekte.OrderBy(p => p.Beginn).ThenBy(p => p.ProjNr) : projekte.OrderBy(p => p.ProjNr);

        // The per-project count reuses the same filtered activity query, so the counts match the
        // filter that selected the projects.
        return await projekte
            .Select(p => new DtoProjektNachFilter { ProjNr = p.ProjNr, AnzahlAktivitaeten = aktivitaeten.Count(a => a.VorgangsNr == p.ProjNr) })
            .ToListAsync();
    }

    public async Task<DtoProjektampelProjekt> LoadProjektMitAktivitaetenAsync(string projektNr, DtoProjektFilter projektFilter = null)
    {
        _logger.LogTrace("{Method} ({projektNr}, {@projektFilter})", nameof(LoadProjektMitAktivitaetenAsync), projektNr, projektFilter);

        // A caller-supplied filter, such as unsaved changes, takes precedence over the saved
        // settings.
        projektFilter ??= (await _einstellungService.LoadEinstellungenAsync()).Grunddaten.ProjektFilter;
        var mapper = await CreateMapperAsync(cfg =>
        {
            cfg.MapAdresse<Dto.Adressen.DtoAdresse>();
            // The address shown follows the filter's AdresseAnzeige; any value other than the
            // three checked ones shows the project address.
            cfg.CreateMap<Projekt, DtoProjektampelProjekt>()
                .ForMember(p => p.Auftragssumme, o => o.MapFrom(p => p.AuftragsSumme))
                .ForMember(p => p.Aktivitaeten, o => o.Ignore())
                .ForMember(p => p.Adresse, o => o.MapFrom(p =>
                    projektFilter.AdresseAnzeige == AdressAnzeige.RechAdr ? p.RechnungsAdresse
                    : projektFilter.AdresseAnzeige == AdressAnzeige.BauHrAdr ? p.BauherrenAdresse
                    : projektFilter.AdresseAnzeige == AdressAnzeige.ArchAdr ? p.ArchitektenAdresse
                    : p.ProjektAdresse));
        });

        // The project is found by number alone; the project-level filters from FilterProjekte do
        // not apply here.
        var projekt = await _ctx.Projekt.Where(p => p.ProjNr == projektNr).ProjectTo<DtoProjektampelProjekt>(mapper).FirstOrDefaultAsync()
                      ?? throw new AlvedorDataException($"Das Projekt \"{projektNr}\" wurde nicht gefunden.");

        // OfType narrows to the project-linked activity entity, whose mapping also fills
        // ProjektBeginn.
        var aktivitaeten = (await ProjektAktivitaetenAsync(projektFilter)).OfType<WflowAktivitaetenProjekt>().Where(a => a.VorgangsNr == projektNr);
        projekt.Aktivitaeten = Sortiere(await aktivitaeten.ProjectTo<DtoProjektampelAktivitaet>(mapper).ToListAsync(), projektFilter.AktivitaetSortierung);

        return projekt;
    }

    public async Task<IEnumerable<DtoBenutzerNachFilter>> LoadBenutzerNachFilterAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadBenutzerNachFilterAsync));

        // User counts use the user-group filter, not the project filter.
        var filter = (await _einstellungService.LoadEinstellungenAsync()).Grunddaten.BenutzergruppenFilter;
        // Active users are loaded into memory; without a selected group all of them count. The
        // list of short names then goes into the query as a Contains.
        var benutzer = (await _benutzerService.LoadAllAktiveBenutzerAsync())
            .Where(b => filter.Benutzergruppe is null || b.GruppenZugaenge.Any(g => g.Gruppe.Id == filter.Benutzergruppe))
            .Select(b => b.Anmeldekuerzel)
            .ToList();

        var aktivitaeten = await BenutzerAktivitaetenAsync(filter);
        // Grouping by owner means users with no matching activity do not appear in the result at
        // all.
        var anzahlen = await aktivitaeten.Where(a => benutzer.Contains(a.EigentuemerId))
            .GroupBy(a => a.EigentuemerId)
            .Select(g => new DtoBenutzerNachFilter { Anmeldekuerzel = g.Key, AnzahlAktivitaeten = g.Count() })
            .ToListAsync();

        return anzahlen.OrderBy(b => b.Anmeldekuerzel).ToList();
    }

    public async Task<DtoProjektampelBenutzer> LoadBenutzerMitAktivitaetenAsync(string anmeldekuerzel)
    {
        _logger.LogTrace("{Method} ({anmeldekuerzel})", nameof(LoadBenutzerMitAktivitaetenAsync), anmeldekuerzel);

        // Any user is accepted here, not only active ones, and the short name is matched
        // case-insensitively. The stored short name is then used for the activity query.
        var benutzer = (await _benutzerService.LoadBenutzerAsync()).FirstOrDefault(b => string.Equals(b.Anmeldekuerzel, anmeldekuerzel, StringComparison.OrdinalIgnoreCase))
                       ?? throw new AlvedorDataException($"Der Benutzer \"{anmeldekuerzel}\" wurde nicht gefunden.");

        var einstellungen = (await _einstellungService.LoadEinstellungenAsync()).Grunddaten;
        var mapper = await CreateMapperAsync(_ => { });
        // Activities are filtered by the user-group settings but sorted by the project filter's
        // activity sorting.
        var aktivitaeten = await (await BenutzerAktivitaetenAsync(einstellungen.BenutzergruppenFilter))
            .Where(a => a.EigentuemerId == benutzer.Anmeldekuerzel)
            .ProjectTo<DtoProjektampelAktivitaet>(mapper)
            .ToListAsync();

        return new DtoProjektampelBenutzer
        {
            Id = benutzer.Id,
            Anmeldekuerzel = benutzer.Anmeldekuerzel,
            Vorname = benutzer.Vorname,
            Nachname = benutzer.Nachname,
            Aktiv = benutzer.Aktiv,
            EigeneRechte = benutzer.EigeneRechte,
            Aktivitaeten = Sortiere(aktivitaeten, einstellungen.ProjektFilter.AktivitaetSortierung)
        };
    }

    /// <summary>
    /// Sucht Projekte (Nummer, Bezeichnung, Projektadresse), die Projektampel-Aktivitäten haben (Aktivitäten mit Projektampel-Kennzeichen), ohne die Filter der Einstellungen.
    /// </summary>
    public async Task<IEnumerable<DtoSearchResultProjektampel>> SearchAsync(string searchTerm)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchAsync), searchTerm);

        // A blank or whitespace-only term returns an empty result without querying.
        if (string.IsNullOrWhiteSpace(searchTerm))
        {
            return [];
        }

        var term = searchTerm.Trim();
        // Only visibility, the project process type and a non-empty Projektampel flag restrict
        // activities here; the settings filters do not.
        var aktivitaeten = (await SichtbareAktivitaetenAsync())
            .Where(a => a.Vorgang == AktivitaetVorgangsart.Projekt && a.ProjektAmpelKennzeichen != null && a.ProjektAmpelKennzeichen != "");

        // Each Contains is a substring match on the trimmed term. Sorting comes before Take, so
        // the first 30 project numbers in order are returned.
        return await _ctx.Projekt
            .Where(p => p.ProjNr.Contains(term) || p.ProjBezeichnung.Contains(term) || p.ProjAdr.Contains(term))
            .Where(p => aktivitaeten.Any(a => a.VorgangsNr == p.ProjNr))
            .OrderBy(p => p.ProjNr)
            .Take(MaximaleTreffer)
            .Select(p => new DtoSearchResultProjektampel
            {
                ProjNr = p.ProjNr,
                ProjBezeichnung = p.ProjBezeichnung,
                ProjAdr = p.ProjAdr,
                RechAdr = p.RechAdr,
                ArchAdr = p.ArchAdr,
                BauHrAdr = p.BauHrAdr,
                AuftragStatus = p.AuftragStatus,
                AnzahlAktivitaeten = aktivitaeten.Count(a => a.VorgangsNr == p.ProjNr)
            })
            .ToListAsync();
    }

    public DtoProjektampelSetup GetSetup()
    {
        _logger.LogTrace("{Method} ()", nameof(GetSetup));

        var setup = new DtoProjektampelSetup();
        // The keys are the enum values as int, with German display texts for the settings UI.
        setup.Lookups.SortierungProjekt = new Dictionary<int, string>
        {
            { (int)ProjektSortierung.Beginn, "Projektbeginn" },
            { (int)ProjektSortierung.ProjNr, "Projektnummer" }
        };
        setup.Lookups.AdressAnzeige = new Dictionary<int, string>
        {
            { (int)AdressAnzeige.ProjAdr, "Projektadresse" },
            { (int)AdressAnzeige.RechAdr, "Rechnungsadresse" },
            { (int)AdressAnzeige.BauHrAdr, "Bauherr" },
            { (int)AdressAnzeige.ArchAdr, "Architekt" }
        };
        setup.Lookups.SortierungAktivitaet = new Dictionary<int, string>
        {
            { (int)AktivitaetSortierung.AktivitaetenIdDesc, "Neueste zuerst" },
            { (int)AktivitaetSortierung.AktivitaetenIdAsc, "Älteste zuerst" },
            { (int)AktivitaetSortierung.BezugsDatum, "Bezugsdatum" },
            { (int)AktivitaetSortierung.Eigentuemer, "Zuständiger" }
        };
        return setup;
    }

    /// <summary>Aktivitäten, die der Benutzer sehen darf: keine privaten anderer; ohne Recht auf die Aktivitätenverwaltung nur eigene und die, über die er informiert ist.</summary>
    private async Task<IQueryable<WflowAktivitaeten>> SichtbareAktivitaetenAsync()
    {
        var ich = _benutzerContext.Anmeldekuerzel;
        var recht = await _rechtService.LoadRechtByIdAsync(Recht.Aktivitaetenverwaltung);
        // Privat != true keeps activities where Privat is null or false; private ones remain only
        // for their owner.
        var query = _ctx.WflowAktivitaeten.Where(a => a.Privat != true || a.EigentuemerId == ich);
        // Any right above Kein on activity management shows all non-private activities. Without
        // it, only those the user owns or is listed on as a participant remain.
        return recht.Level > RechtLevel.Kein ? query : query.Where(a => a.EigentuemerId == ich || a.Users.Any(u => u.BenutzerId == ich));
    }

    private async Task<IQueryable<WflowAktivitaeten>> ProjektAktivitaetenAsync(DtoProjektFilter filter)
    {
        var ich = _benutzerContext.Anmeldekuerzel;
        // Only activities with process type Projekt count for the project views.
        var query = (await SichtbareAktivitaetenAsync()).Where(a => a.Vorgang == AktivitaetVorgangsart.Projekt);

        if (!filter.AktivitaetMitErledigt) query = query.Where(a => a.Status != AktivitaetStatus.Erledigt);
        if (filter.AktivitaetInnerhalbTage is int tage)
        {
            // Example: with tage = 7 the bound is midnight at the start of today + 8 days.
            // Anything due by the end of today + 7 days passes, including overdue items, while
            // activities with no due date are excluded.
            var bis = DateTime.Today.AddDays(tage + 1);
            query = query.Where(a => a.DatumZuErledigenBis != null && a.DatumZuErledigenBis < bis);
        }
        if (!string.IsNullOrEmpty(filter.Kennzeichen)) query = query.Where(a => a.ProjektAmpelKennzeichen == filter.Kennzeichen);
        if (filter.NurAutoAktivitaeten) query = query.Where(a => a.ErfassungsArt == ErfassungsArt.AusEreignis);
        // Activities without a follow-up date count as due; the others only up to the given date.
        if (filter.Wiedervorlagedatum is DateTime wiedervorlage) query = query.Where(a => a.DatumWiedervorlage == null || a.DatumWiedervorlage <= wiedervorlage);

        // Values other than the three listed leave ownership unrestricted.
        return filter.AktivitaetZustaendigkeit switch
        {
            Zustaendigkeit.Zustaendig => query.Where(a => a.EigentuemerId == ich),
            Zustaendigkeit.ZurInfo => query.Where(a => a.Users.Any(u => u.BenutzerId == ich)),
            Zustaendigkeit.ZurInfoUndZustaendig => query.Where(a => a.EigentuemerId == ich || a.Users.Any(u => u.BenutzerId == ich)),
            _ => query
        };
    }

    private async Task<IQueryable<WflowAktivitaeten>> BenutzerAktivitaetenAsync(DtoBenutzergruppenFilter filter)
    {
        var query = await SichtbareAktivitaetenAsync();
        if (!filter.AktivitaetMitErledigt) query = query.Where(a => a.Status != AktivitaetStatus.Erledigt);
        if (filter.AktivitaetInnerhalbTage is int tage)
        {
            var bis = DateTime.Today.AddDays(tage + 1);
            query = query.Where(a => a.DatumZuErledigenBis != null && a.DatumZuErledigenBis < bis);
        }

        // A null or empty list of activity types means no restriction; otherwise the activity must
        // have a type that is in the list.
        var arten = filter.Aktivitaetenarten ?? [];
        return arten.Length == 0 ? query : query.Where(a => a.ArtId != null && arten.Contains(a.ArtId.Value));
    }

    /// <summary>
    /// The filters combine with AND, and an empty or null filter value leaves the query unchanged.
    /// </summary>
    private static IQueryable<Projekt> FilterProjekte(IQueryable<Projekt> projekte, DtoProjektFilter filter)
    {
        if (filter.AbtNr is int abtNr) projekte = projekte.Where(p => p.AbtNr == abtNr);
        if (!string.IsNullOrEmpty(filter.Sachbearbeiter)) projekte = projekte.Where(p => p.SachBearb == filter.Sachbearbeiter);
        if (!string.IsNullOrEmpty(filter.Kategorie)) projekte = projekte.Where(p => p.KategorieId == filter.Kategorie);
        return projekte;
    }

    private async Task<IConfigurationProvider> CreateMapperAsync(Action<IMapperConfigurationExpression> zusaetzlich)
    {
        // Rights per activity type are loaded on every call and baked into the type mapping. The
        // current user's short name is captured for MapInfos.
        var rechtLevels = await _aktivitaetenRechtService.LoadAllAktivitaetenArtRechteAsync();
        var ich = _benutzerContext.Anmeldekuerzel;
        return _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapKategorie();
            cfg.MapAbteilung();
            cfg.CreateMap<WflowArten, DtoArtBase>().MapAktivitaetArtRecht(rechtLevels);
            cfg.CreateMap<WflowUsers, DtoUser>();
            cfg.CreateMap<WflowInfos, DtoInfoEintrag>();
            // The base activity type has no project start; only the project-linked subtype maps
            // ProjektBeginn.
            cfg.CreateMap<WflowAktivitaeten, DtoProjektampelAktivitaet>()
                .ForMember(a => a.ProjektBeginn, o => o.Ignore())
                .MapMeilensteinDatum().MapIsHauptAktivitaet().MapIsUnterAktivitaet().MapEmail().MapUsers().MapInfos(ich);
            cfg.CreateMap<WflowAktivitaetenProjekt, DtoProjektampelAktivitaet>()
                .MapMeilensteinDatum().MapProjektBeginn().MapIsHauptAktivitaet().MapIsUnterAktivitaet().MapEmail().MapUsers().MapInfos(ich);
            // The caller's additions run last, so they can register maps that the shared ones do
            // not include, such as the project-to-DTO map.
            zusaetzlich(cfg);
        });
    }

    /// <summary>
    /// Sorting: ascending by id puts the oldest first. By reference date, entries without a date go
    /// last and ties are ordered by ascending id. By owner, ties are ordered by descending id. Any
    /// other value sorts newest first. ToList materializes the order once.
    /// </summary>
    private static IEnumerable<DtoProjektampelAktivitaet> Sortiere(IEnumerable<DtoProjektampelAktivitaet> aktivitaeten, AktivitaetSortierung sortierung) => sortierung switch
    {
        AktivitaetSortierung.AktivitaetenIdAsc => aktivitaeten.OrderBy(a => a.AktivitaetenId).ToList(),
        AktivitaetSortierung.BezugsDatum => aktivitaeten.OrderBy(a => a.BezugsDatum ?? DateTime.MaxValue).ThenBy(a => a.AktivitaetenId).ToList(),
        AktivitaetSortierung.Eigentuemer => aktivitaeten.OrderBy(a => a.EigentuemerId).ThenByDescending(a => a.AktivitaetenId).ToList(),
        _ => aktivitaeten.OrderByDescending(a => a.AktivitaetenId).ToList()
    };
}
