/*
 * Reads activity-management data: setup lookups, the open-activity count, single activities,
 * activity lists, their addresses and links, the dashboard's newest activities, and paged searches
 * by address or process. Most methods first check the display right for activity management at
 * level AnzeigenVeraendern. They also load the right on other users' activities and pass it to
 * WhereRechtAufNichtEigeneAktivtaeten, which narrows which activities the logged-in user may see.
 * List methods work in two steps: they collect matching activity IDs from the context, then hand
 * the IDs to the maintenance service to build the full DTOs. An activity can be found through its
 * own row (the user is responsible) or through a WflowUsers row (the user is informed), so the two
 * ID sources are merged and deduplicated.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Dashboard;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Enums.Aktivitaeten;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Aktivitaetenverwaltung;

/// <summary>
/// Holds no state of its own beyond the injected services, which the constructor assigns once.
/// </summary>
internal class AktivitaetenverwaltungService : IAktivitaetenverwaltungService
{
    private readonly ILogger<AktivitaetenverwaltungService> _logger;
    private readonly IAktivitaetenArtService _aktivitaetenArtService;
    private readonly IBenutzerContext _benutzerContext;
    /// <summary>
    /// Database context shared by every query here; LoadAktivitaetenAsync raises its command
    /// timeout, and that setting stays on this context instance for later queries.
    /// </summary>
    private readonly IAlvedorContext _ctx;
    private readonly IRechtService _rechtService;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IAktivitaetenRueckmeldeArtService _aktivitaetenRueckmeldeArtService;
    private readonly IAktivitaetenServiceContextSql _aktivitaetenServiceContextSql;
    private readonly IAktivitaetenverwaltungWartungService _aktivitaetenverwaltungWartungService;

    public AktivitaetenverwaltungService(ILogger<AktivitaetenverwaltungService> logger,
        IAktivitaetenArtService aktivitaetenArtService,
        IBenutzerContext benutzerContext,
        IAlvedorContext ctx,
        IRechtService rechtService,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IAktivitaetenRueckmeldeArtService aktivitaetenRueckmeldeArtService,
        IAktivitaetenServiceContextSql aktivitaetenServiceContextSql,
        IAktivitaetenverwaltungWartungService aktivitaetenverwaltungWartungService)
    {
        _logger = logger;
        _aktivitaetenArtService = aktivitaetenArtService;
        _benutzerContext = benutzerContext;
        _ctx = ctx;
        _rechtService = rechtService;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _aktivitaetenRueckmeldeArtService = aktivitaetenRueckmeldeArtService;
        _aktivitaetenServiceContextSql = aktivitaetenServiceContextSql;
        _aktivitaetenverwaltungWartungService = aktivitaetenverwaltungWartungService;
    }

    /// <summary>
    /// Assembles all setup data the activity screens need in one object; unlike the loading
    /// methods, it performs no rights check.
    /// </summary>
    public async Task<DtoAktivitaetenverwaltungSetup> GetSetupAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(GetSetupAsync));
        var result = new DtoAktivitaetenverwaltungSetup
        {
            AktivitaetenArten = await _aktivitaetenArtService.LoadArtenAsync()
        };
        result.Prioritaeten = await GetPrioritaetenAsync();

        result.Lookups.AktivitaetVorgangsart = GetAktivitaetVorgangsartLookup()
            .AsSetupLookup();

        result.Lookups.Zustaendigkeit = GetZustaendigkeitLookup()
            .AsSetupLookup();

        result.Lookups.AktiveRueckmeldeArt = _aktivitaetenRueckmeldeArtService
            .GetRueckmeldeArtLookup()
            .AsSetupLookup();

        return result;
    }

    private async Task<IEnumerable<DtoPrioritaet>> GetPrioritaetenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(GetPrioritaetenAsync));
        // A mapping configuration is built on each call; ProjectTo uses it to translate the
        // mapping into the SQL select.
        var config = _mapperConfigurationFactory.CreateMap<WflowPrioritaeten, DtoPrioritaet>();
        // Priorities of zero or below are left out, and the rest are sorted ascending by their
        // numeric value.
        var result = await _ctx.WflowPrioritaeten
            .Where(p => p.Prioritaet > 0)
            .OrderBy(p => p.Prioritaet)
            .ProjectTo<DtoPrioritaet>(config)
            .ToListAsync();
        return result;
    }

    /// <summary>
    /// Each call returns a new dictionary, so a caller can change it without affecting others;
    /// Unbekannt maps to an empty string so an unknown process type shows as blank.
    /// </summary>
    public IDictionary<AktivitaetVorgangsart, string> GetAktivitaetVorgangsartLookup()
    {
        _logger.LogTrace("{Method} ()", nameof(GetAktivitaetVorgangsartLookup));
        return new Dictionary<AktivitaetVorgangsart, string>
        {
            { AktivitaetVorgangsart.Unbekannt, string.Empty },
            { AktivitaetVorgangsart.Projekt, "Projekt" },
            { AktivitaetVorgangsart.Regie, "Regie" },
            { AktivitaetVorgangsart.Wartung, "Wartung" },
            { AktivitaetVorgangsart.Adresse, "Adresse" },
            { AktivitaetVorgangsart.Bestellung, "Bestellung" },
            { AktivitaetVorgangsart.Eingangsrechnung, "Eingangsrechnung" },
            { AktivitaetVorgangsart.Sonstiges, "Sonstiges" }
        };
    }

    /// <summary>
    /// Gibt die Lookuptabelle für die Spalte Zust an zurück.
    /// </summary>
    /// <returns></returns>
    private IDictionary<ZustaendigkeitAktivitaetenVerwaltung, string> GetZustaendigkeitLookup()
    {
        // Display texts for the four responsibility filters the activity list accepts.
        return new Dictionary<ZustaendigkeitAktivitaetenVerwaltung, string>
        {
            { ZustaendigkeitAktivitaetenVerwaltung.ZurInfoUndZustaendig, "Zur Info und zuständig" },
            { ZustaendigkeitAktivitaetenVerwaltung.ZurInfo, "Zur Info" },
            { ZustaendigkeitAktivitaetenVerwaltung.Zustaendig, "Zuständig" },
            { ZustaendigkeitAktivitaetenVerwaltung.DelegiertUndUnerledigt, "Delegiert und unerledigt" }
        };
    }

    /// <summary>
    /// Ermittelt die aktuelle Anzahl an Aktivitäten für den angemeldeten Benutzer.
    /// </summary>
    /// <returns></returns>
    public async Task<int> LoadAktuelleAnzahlAsync()
    {
        // Used for a count, so a missing right returns 0 instead of throwing; First throws if the
        // rights service does not return the requested right.
        _logger.LogTrace("{Method}()", nameof(LoadAktuelleAnzahlAsync));
        var rechtNichtEigene = await _rechtService.LoadRechteByIdsAsync(new[] { Recht.AktivitaetenverwaltungAnzeigen });
        if (rechtNichtEigene.First(r => r.Recht == Recht.AktivitaetenverwaltungAnzeigen).Level < RechtLevel.AnzeigenVeraendern)
        {
            return 0;
        }

        var rechtAufNichtEigeneAktivitaeten = await _rechtService.LoadRechtByIdAsync(Recht.AktivitaetenverwaltungAndereBenutzer);
        // Passing default as the priority means null, so no priority filter applies; responsible
        // and informed activities are both counted.
        var aktivitaetIdsOhneInformiert = await LoadAktivitaetenIdsZustaendigAsync(_benutzerContext.Anmeldekuerzel, DateTime.Now, default, ZustaendigkeitAktivitaetenVerwaltung.ZurInfoUndZustaendig, rechtAufNichtEigeneAktivitaeten);
        var aktivitaetInformiert = await LoadAktivitaetenIdsInformiertAsync(_benutzerContext.Anmeldekuerzel, DateTime.Now);
        // An activity that is both assigned and informed is counted once, e.g. responsible {5, 7}
        // and informed {7, 9} give 3.
        var idsDistinct = aktivitaetIdsOhneInformiert.Concat(aktivitaetInformiert).Distinct();
        return idsDistinct.Count();
    }

    /// <summary>
    /// Lädt die Detaildaten zu einer bestimmte Aktivität.
    /// </summary>
    /// <param name="aktivitaetenId">Die Id der Aktivität.</param>
    /// <returns>Alle Detaildaten zu der Aktivität.</returns>
    public async Task<DtoAktivitaet> LoadAktivitaetAsync(int aktivitaetenId)
    {
        // Access is checked before any data is read; the maintenance service gets the other-users
        // right so it can hide activities the user may not see.
        _logger.LogTrace("{Method} ({aktivitaetenId})", nameof(LoadAktivitaetAsync), aktivitaetenId);
        try
        {
            await _rechtService.EnsureZugriffAsync(Recht.AktivitaetenverwaltungAnzeigen, RechtLevel.AnzeigenVeraendern);
            var rechtAufNichtEigeneAktivitaeten = await _rechtService.LoadRechtByIdAsync(Recht.AktivitaetenverwaltungAndereBenutzer);
            var dtoAkt = await _aktivitaetenverwaltungWartungService.LoadAktivitaetByIdAsync(aktivitaetenId, rechtAufNichtEigeneAktivitaeten);
            // Null covers both a missing ID and an activity hidden by the rights filter, and both
            // produce the same not-found exception.
            if (dtoAkt == null)
            {
                throw new AlvedorDataException($"Die angeforderte Aktivität mit Id \"{aktivitaetenId}\" konnte nicht gefunden werden.");
            }

            return dtoAkt;
        }
        catch (SqlException exSql)
        {
            // Only database errors are wrapped here; the not-found exception above is not a
            // SqlException, so it passes through unchanged.
            throw new AlvedorConflictException($"Aktivität mit der Id {aktivitaetenId} konnte aus der Datenbank nicht geladen werden.", exSql);
        }
    }

    /// <summary>
    /// Lädt alle Aktivitäten aus der Datenbank
    /// </summary>
    /// <returns>Die Aktivitäten sortiert nach datumWiedervorlage.</returns>
    public async Task<IEnumerable<DtoAktivitaet>> LoadAktivitaetenAsync(
        string benutzerkuerzel = null,
        DateTime? datumWiedervorlage = null,
        int? prioritaet = null,
        ZustaendigkeitAktivitaetenVerwaltung zustaendigkeit = ZustaendigkeitAktivitaetenVerwaltung.ZurInfoUndZustaendig)
    {
        // Missing arguments default to the logged-in user and the current time, and the
        // responsibility filter defaults to both informed and responsible.
        _logger.LogTrace("{Method} ({benutzerkuerzel}, {datumWiedervorlage}, {prioritaet}, {zustaendigkeit})", nameof(LoadAktivitaetenAsync), benutzerkuerzel, datumWiedervorlage, prioritaet, zustaendigkeit);
        try
        {
            // Defaults are applied before anything can throw, so the error message below always
            // names a user.
            benutzerkuerzel ??= _benutzerContext.Anmeldekuerzel;
            datumWiedervorlage ??= DateTime.Now;
            await _rechtService.EnsureZugriffAsync(Recht.AktivitaetenverwaltungAnzeigen, RechtLevel.AnzeigenVeraendern);
            var rechtAufNichtEigeneAktivitaeten = await _rechtService.LoadRechtByIdAsync(Recht.AktivitaetenverwaltungAndereBenutzer);
            // The ID queries can be slow, so the timeout is raised to 60 seconds for this context.
            _ctx.Database.SetCommandTimeout(60);
            var aktivitaetIdsOhneInformiert = await LoadAktivitaetenIdsZustaendigAsync(benutzerkuerzel,
                datumWiedervorlage, prioritaet, zustaendigkeit, rechtAufNichtEigeneAktivitaeten);

            // Informed activities are added only for the two filters that include "Zur Info". For
            // Zustaendig or DelegiertUndUnerledigt the list stays empty. The priority filter does
            // not apply to this informed list.
            var aktivitaetInformiert = new List<int>();
            if (zustaendigkeit == ZustaendigkeitAktivitaetenVerwaltung.ZurInfoUndZustaendig
                || zustaendigkeit == ZustaendigkeitAktivitaetenVerwaltung.ZurInfo)
            {
                aktivitaetInformiert = await LoadAktivitaetenIdsInformiertAsync(benutzerkuerzel, datumWiedervorlage);
            }

            // The merge drops duplicates, and the IDs are sorted highest first, e.g. [3, 8] plus
            // [8, 5] becomes 8, 5, 3; the maintenance service receives them in that order.
            var idsDistinct = aktivitaetIdsOhneInformiert.Concat(aktivitaetInformiert).Distinct();
            var idsOrderedDescending = idsDistinct.OrderByDescending(i => i);
            return await _aktivitaetenverwaltungWartungService.LoadAktivitaetenByIdsAsync(idsOrderedDescending);
        }
        catch (SqlException exSql)
        {
            throw new AlvedorConflictException("Die Aktivitäten für den Benutzer " + benutzerkuerzel + " konnten aus der Datenbank nicht geladen werden.", exSql);
        }
    }

    /// <summary>
    /// Load adressen.
    /// </summary>
    /// <param name="aktivitaetenId">The aktivitaeten identifier.</param>
    /// <returns>Ein Enumerable des Typs DtoZusatzAdresse.</returns>
    public async Task<IEnumerable<DtoZusatzAdresse>> LoadAdressenAsync(int aktivitaetenId)
    {
        // Returns an empty list, not an exception, when the activity does not exist or is not
        // visible to the user.
        _logger.LogTrace("{Method} ({aktivitaetenId})", nameof(LoadAdressenAsync), aktivitaetenId);
        await _rechtService.EnsureZugriffAsync(Recht.AktivitaetenverwaltungAnzeigen, RechtLevel.AnzeigenVeraendern);
        var rechtAufNichtEigeneAktivitaeten = await _rechtService.LoadRechtByIdAsync(Recht.AktivitaetenverwaltungAndereBenutzer);
        // This query is not executed here; it is used inside Contains below, so EF Core sends it
        // as a subquery in the same statement.
        var sichtbareAktivitaetenIds = _ctx.WflowAktivitaeten
            .Where(a => a.AktivitaetenId == aktivitaetenId)
            .WhereRechtAufNichtEigeneAktivtaeten(rechtAufNichtEigeneAktivitaeten, _benutzerContext.Anmeldekuerzel)
            .Select(a => a.AktivitaetenId);
        var config = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<WflowAdressen, DtoZusatzAdresse>();
                // A missing salutation becomes an empty string instead of null.
                cfg.CreateMap<AdrAdressen, DtoAktivitaetAdresse>()
                    .ForMember(a => a.Anrede, opt => opt.MapFrom(e => e.Anrede == null ? string.Empty : e.Anrede.Anrede));
                cfg.CreateMap<AdrOrte, DtoOrt>();
                cfg.CreateMap<AdrKontakte, DtoKontakt>();
            }
        );
        // The equality test with a non-null ID already excludes rows without an activity, so
        // reading Value inside Contains does not meet a null.
        var dtoAdressen = await _ctx.WflowAdressen
            .Where(a => a.AktivitaetenId == aktivitaetenId && sichtbareAktivitaetenIds.Contains(a.AktivitaetenId.Value))
            .ProjectTo<DtoZusatzAdresse>(config)
            .ToListAsync();
        return dtoAdressen;
    }

    /// <summary>
    /// Load verknuepfungen.
    /// </summary>
    /// <param name="aktivitaetenId">The aktivitaeten identifier.</param>
    /// <returns>Ein Objekt des Typs DtoVerknuepfungAktivitaet.</returns>
    public async Task<DtoVerknuepfungAktivitaet> LoadVerknuepfungenAsync(int aktivitaetenId)
    {
        // Only an activity that exists but is hidden by the rights filter raises not-found; a
        // nonexistent ID goes on to the SQL service.
        _logger.LogTrace("{Method} ({aktivitaetenId})", nameof(LoadVerknuepfungenAsync), aktivitaetenId);
        await _rechtService.EnsureZugriffAsync(Recht.AktivitaetenverwaltungAnzeigen, RechtLevel.AnzeigenVeraendern);
        var rechtAufNichtEigeneAktivitaeten = await _rechtService.LoadRechtByIdAsync(Recht.AktivitaetenverwaltungAndereBenutzer);
        var aktivitaeten = _ctx.WflowAktivitaeten.Where(a => a.AktivitaetenId == aktivitaetenId);
        // Two existence queries are needed to tell "not there" apart from "not allowed", since the
        // links are loaded outside the rights-filtered query.
        if (await aktivitaeten.AnyAsync()
            && !await aktivitaeten
                .WhereRechtAufNichtEigeneAktivtaeten(rechtAufNichtEigeneAktivitaeten, _benutzerContext.Anmeldekuerzel)
                .AnyAsync())
        {
            throw new AlvedorDataException($"Die angeforderte Aktivität mit Id \"{aktivitaetenId}\" konnte nicht gefunden werden.");
        }
        // The links come from a separate SQL-based service, which receives only the ID and no
        // rights information.
        var dtoVerknuepfungen = await _aktivitaetenServiceContextSql.GetVerknuepfungenAsync(aktivitaetenId);
        return dtoVerknuepfungen;
    }

    /// <summary>
    /// Lade aktivitaeten ids zuständig.
    /// Ermittelt die IDs der Aktivitäten, für die der Benutzer "zuständig" ist.
    /// </summary>
    /// <returns>Die Liste der enstprechenden IDs.</returns>
    private async Task<List<int>> LoadAktivitaetenIdsZustaendigAsync(string benutzerkuerzel,
        DateTime? datumWiedervorlage,
        int? prioritaet,
        ZustaendigkeitAktivitaetenVerwaltung zustaendigkeit,
        DtoRecht rechtAufNichtEigeneAktivitaeten)
    {
        // Alle Aktivitäten, für die der Benutzer "zuständig" ist.
        var aktivitaetIdsOhneInformiert = await _ctx.WflowAktivitaeten
            .TagWith("Aktivitaetenids ohne Informiert")
            .Where(a => prioritaet == null || a.PrioritaetId >= prioritaet)
            .WhereInfoOderZustaendig(zustaendigkeit, benutzerkuerzel, datumWiedervorlage)
            .WhereRechtAufNichtEigeneAktivtaeten(rechtAufNichtEigeneAktivitaeten, _benutzerContext.Anmeldekuerzel)
            .Select(a => a.AktivitaetenId)
            .ToListAsync();
        // The IDs come from the activity rows. A null priority turns off the priority filter;
        // otherwise only activities whose priority ID is at least the given value remain. The
        // rights filter always uses the logged-in user even when another user's code is queried.
        // TagWith adds the label as a comment to the generated SQL so the query can be found in
        // database traces.
        return aktivitaetIdsOhneInformiert;
    }

    /// <summary>
    /// Lade aktivitaeten ids informiert.
    /// Ermittelt die IDs der Aktivitäten, für die der Benutzer "informiert" ist.
    /// </summary>
    /// <returns>Die Liste der enstprechenden IDs.</returns>
    private async Task<List<int>> LoadAktivitaetenIdsInformiertAsync(string benutzerkuerzel, DateTime? datumWiedervorlage)
    {
        // Informed rows count while their resubmission date is unset or not later than the given
        // date and Ok is not true; null Ok counts as open. Several rows for one activity yield
        // repeated IDs, which callers remove with Distinct.
        var aktivitaetIdsNurInformiert = await _ctx.WflowUsers
            .TagWith("Aktivitaetenids nur Informiert")
            .Where(u => u.BenutzerId == benutzerkuerzel)
            .Where(u => u.DatumWiederVorlage == null || u.DatumWiederVorlage <= datumWiedervorlage)
            .Where(u => u.Ok != true)
            .Select(u => u.Aktivitaet)
            .Select(a => a.AktivitaetenId)
            .ToListAsync();
        // Both callers shown pass a non-null date; a null date would make the date comparison
        // match only rows without a resubmission date.
        return aktivitaetIdsNurInformiert;
    }

    /// <summary>
    /// Ermittelt die letzten IDs der letzten bzw. neuesten Aktivitäten
    /// </summary>
    /// <returns>Die top n Aktivitäten</returns>
    public async Task<IEnumerable<DtoDashboardKachelAktivitaet>> LoadNeuesteAktivitaetenAsync()
    {
        // Dashboard tile: returns an empty list instead of throwing when the display right is
        // missing.
        _logger.LogTrace("{Method}()", nameof(LoadNeuesteAktivitaetenAsync));

        var rechteNeuesteAktivitaetenAnzeigen = await _rechtService.LoadRechteByIdsAsync(new[] { Recht.AktivitaetenverwaltungAnzeigen });
        if (rechteNeuesteAktivitaetenAnzeigen.First(r => r.Recht == Recht.AktivitaetenverwaltungAnzeigen).Level < RechtLevel.AnzeigenVeraendern)
        {
            return [];
        }
        var rechtAufNichtEigeneAktivitaeten = await _rechtService.LoadRechtByIdAsync(Recht.AktivitaetenverwaltungAndereBenutzer);
        // Up to three most recent responsible activities, with recency taken from the change date,
        // else the creation date, else DateTime.MinValue so undated rows sort last.
        var aktivitaetIdsOhneInformiert = await _ctx.WflowAktivitaeten
            .TagWith("Aktivitaetenids ohne Informiert")
            .WhereInfoOderZustaendig(ZustaendigkeitAktivitaetenVerwaltung.ZurInfoUndZustaendig, _benutzerContext.Anmeldekuerzel, DateTime.Now)
            .WhereRechtAufNichtEigeneAktivtaeten(rechtAufNichtEigeneAktivitaeten, _benutzerContext.Anmeldekuerzel)
            .OrderByDescending(a => a.DatumAenderung ?? a.DatumErfasst ?? DateTime.MinValue)
            .Select(a => new Tuple<int, DateTime>(a.AktivitaetenId, a.DatumAenderung ?? a.DatumErfasst ?? DateTime.MinValue))
            .Take(3)
            .ToListAsync();

        // Up to three most recent informed activities, ranked by the same recency date; Take
        // before Select gives the same rows as the other query's order.
        var aktivitaetIdsNurInformiert = await _ctx.WflowUsers
            .TagWith("Aktivitaetenids nur Informiert")
            .Where(u => u.BenutzerId == _benutzerContext.Anmeldekuerzel)
            .Where(u => u.DatumWiederVorlage == null || u.DatumWiederVorlage <= DateTime.Now)
            .Where(u => u.Ok != true)
            .Select(u => u.Aktivitaet)
            .OrderByDescending(a => a.DatumAenderung ?? a.DatumErfasst ?? DateTime.MinValue)
            .Take(3)
            .Select(a => new Tuple<int, DateTime>(a.AktivitaetenId, a.DatumAenderung ?? a.DatumErfasst ?? DateTime.MinValue))
            .ToListAsync();

        // At most six candidates are merged, an activity found both ways is kept once, and the
        // three newest remain. For example, responsible (10 at t9, 4 at t3, 2 at t1) plus informed
        // (4 at t3, 7 at t5) gives 10, 7, 4.
        var ids = aktivitaetIdsOhneInformiert
            .Concat(aktivitaetIdsNurInformiert)
            .Distinct(new LambdaComparer<Tuple<int, DateTime>>((a, b) => a.Item1 == b.Item1, a => a.GetHashCode()))
            .OrderByDescending(a => a.Item2)
            .Take(3)
            .Select(a => a.Item1);

        // The appointment map is registered along with the tile map so that ProjectTo can
        // translate nested members of that type.
        var config = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<MontStrgTermine, DtoTerminBase>();
                cfg.CreateMap<WflowAktivitaeten, DtoDashboardKachelAktivitaet>();
            }
        );
        // The in-memory ID list becomes a list of values in SQL; Contains keeps no order, so the
        // recency sort is applied again.
        var dtos = await _ctx.WflowAktivitaeten
            .Where(a => ids.Contains(a.AktivitaetenId))
            .OrderByDescending(a => a.DatumAenderung ?? a.DatumErfasst ?? DateTime.MinValue)
            .ProjectTo<DtoDashboardKachelAktivitaet>(config)
            .ToListAsync();
        return dtos;
    }

    /// <summary>
    /// Ermittelt die Aktivitäten zu einer bestimmten Adresse
    /// </summary>
    /// <param name="adrNrGes">Die Adresskuerzel</param>
    /// <param name="offset">The offset.</param>
    /// <param name="count">The count.</param>
    /// <param name="filterTyp">Die Filterart der Suche.</param>
    /// <returns>Alle zutreffenden Aktivitäten.</returns>
    public async Task<IEnumerable<DtoAktivitaet>> LoadAktivitaetenByAdresskuerzelAsync(string adrNrGes, int offset, int count, AktivitaetenverwaltungSucheStatusFiltertyp filterTyp)
    {
        // Paging runs in SQL on distinct IDs, highest first. For example, offset 20 and count 10
        // select the 21st to 30th visible IDs, and count 0 yields an empty result.
        _logger.LogTrace("{Method} ({adrNrGes}, {offset}, {count}, {filterTyp})", nameof(LoadAktivitaetenByAdresskuerzelAsync), adrNrGes, offset, count, filterTyp);
        await _rechtService.EnsureZugriffAsync(Recht.AktivitaetenverwaltungAnzeigen, RechtLevel.AnzeigenVeraendern);
        var rechtAufNichtEigeneAktivitaeten = await _rechtService.LoadRechtByIdAsync(Recht.AktivitaetenverwaltungAndereBenutzer);
        // WhereFilterTyp applies the requested status filter after the rights filter and before
        // paging, so pages count only matching activities.
        var idsOrderedDescending = await _ctx.WflowAktivitaeten
            .Where(a => a.AdrNrGes == adrNrGes)
            .WhereRechtAufNichtEigeneAktivtaeten(rechtAufNichtEigeneAktivitaeten, _benutzerContext.Anmeldekuerzel)
            .WhereFilterTyp(filterTyp)
            .Select(a => a.AktivitaetenId)
            .Distinct()
            .OrderByDescending(i => i)
            .Skip(offset)
            .Take(count)
            .ToListAsync();
        return await _aktivitaetenverwaltungWartungService.LoadAktivitaetenByIdsAsync(idsOrderedDescending);
    }

    /// <summary>
    /// Ermittelt die Aktivitäten zu einem bestimmten Vorgang
    /// </summary>
    /// <param name="vorgangNr">Die Vorgangsnummer</param>
    /// <param name="vorgangArt">Die Vorgangsart.</param>
    /// <param name="offset">The offset.</param>
    /// <param name="count">The count.</param>
    /// <param name="filterTyp">Die Filterart der Suche.</param>
    /// <returns>Alle zutreffenden Aktivitäten.</returns>
    public async Task<IEnumerable<DtoAktivitaet>> LoadAktivitaetenByVorgangAsync(string vorgangNr, AktivitaetVorgangsart vorgangArt, int offset, int count, AktivitaetenverwaltungSucheStatusFiltertyp filterTyp)
    {
        // Same paging scheme as the address search, keyed by process type plus process number.
        _logger.LogTrace("{Method} ({vorgangNr}, {vorgangArt}, {offset}, {count}, {filterTyp})", nameof(LoadAktivitaetenByVorgangAsync), vorgangNr, vorgangArt, offset, count, filterTyp);
        await _rechtService.EnsureZugriffAsync(Recht.AktivitaetenverwaltungAnzeigen, RechtLevel.AnzeigenVeraendern);
        var rechtAufNichtEigeneAktivitaeten = await _rechtService.LoadRechtByIdAsync(Recht.AktivitaetenverwaltungAndereBenutzer);
        // The number may appear in either process number column, and both match; Distinct keeps an
        // activity matching in both on one page slot.
        var idsOrderedDescending = await _ctx.WflowAktivitaeten
            .Where(a => a.Vorgang == vorgangArt)
            .Where(a => a.VorgangsNr == vorgangNr || a.VorgangsNr2 == vorgangNr)
            .WhereRechtAufNichtEigeneAktivtaeten(rechtAufNichtEigeneAktivitaeten, _benutzerContext.Anmeldekuerzel)
            .WhereFilterTyp(filterTyp)
            .Select(a => a.AktivitaetenId)
            .Distinct()
            .OrderByDescending(i => i)
            .Skip(offset)
            .Take(count)
            .ToListAsync();
        // The maintenance service builds the full DTOs for just the IDs on the requested page.
        return await _aktivitaetenverwaltungWartungService.LoadAktivitaetenByIdsAsync(idsOrderedDescending);
    }
}
