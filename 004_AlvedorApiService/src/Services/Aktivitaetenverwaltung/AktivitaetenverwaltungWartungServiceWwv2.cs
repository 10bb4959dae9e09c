/*
 * Loads activities from the database and projects them to DtoAktivitaet through an AutoMapper
 * configuration that is built on every call from the user's activity-type rights and login. The
 * projection fills Vorgangsbetreff inside the query for project, regie, address, order and
 * incoming-invoice activities. Maintenance activities get it afterwards through a second lookup:
 * their VorgangsNr is used as a key into one of three maintenance tables, chosen by Anlagenart.
 * The list loader batches these lookups per Anlagenart, while the single loader also filters by
 * the right on other users' activities and throws if nothing remains.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;

namespace Alvedor.Api.Service.Services.Aktivitaetenverwaltung;

internal class AktivitaetenverwaltungWartungServiceWwv2 : IAktivitaetenverwaltungWartungService {
    /// <summary>
    /// Log entries are written under the AktivitaetenverwaltungService category, not this class's
    /// name.
    /// </summary>
    private readonly ILogger<AktivitaetenverwaltungService> _logger;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IAktivitaetenRechtService _aktivitaetenRechtService;

    public AktivitaetenverwaltungWartungServiceWwv2(ILogger<AktivitaetenverwaltungService> logger,
        IBenutzerContext benutzerContext, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IAktivitaetenRechtService aktivitaetenRechtService) {
        _logger = logger;
        _benutzerContext = benutzerContext;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _aktivitaetenRechtService = aktivitaetenRechtService;
    }

    /// <summary>
    /// Unlike the single loader, this applies no rights filter; results come back with the highest
    /// AktivitaetenId first.
    /// </summary>
    public async Task<IEnumerable<DtoAktivitaet>> LoadAktivitaetenByIdsAsync(IEnumerable<int> aktivitaetenIds) {
        _logger.LogTrace("{Method} ({aktivitaetenIds})", nameof(LoadAktivitaetenByIdsAsync), aktivitaetenIds);
        var configProvider = await MapAktivitaetenAsync();

        var aktiviteaten =
            await _ctx.WflowAktivitaeten.TagWith("Aktivitaeten zu allen Ids")
                .Where(a => aktivitaetenIds.Contains(a.AktivitaetenId))
                .OrderByDescending(a => a.AktivitaetenId)
                .ProjectTo<DtoAktivitaet>(configProvider)
                .ToListAsync();

        // Exits early when there are no maintenance activities; an empty result also leaves here,
        // because All is true on an empty list.
        if (aktiviteaten.All(a => a.Vorgang != AktivitaetVorgangsart.Wartung)) {
            return aktiviteaten;
        }

        //alle Wartungsvorgänge
        var wartungsVorgaenge = aktiviteaten.Where(a => a.Vorgang == AktivitaetVorgangsart.Wartung && a.Anlagenart == Anlagenart.Anlage)
            .Select(a => a.VorgangsNr).Distinct().ToList();
        //alle Anlagennummern
        if (wartungsVorgaenge.Any()) {
            // Loads descriptions with one query for all distinct numbers, so activities sharing
            // VorgangsNr "A1" cause only one lookup entry for "A1".
            var anlagennummern = await LoadWartunganlagenBezeichnungAsync(wartungsVorgaenge);

            foreach (var dtoAktivitaet in aktiviteaten.Where(a => a.Vorgang == AktivitaetVorgangsart.Wartung && a.Anlagenart == Anlagenart.Anlage)) {
                // If no row matches, FirstOrDefault yields a default pair, so Vorgangsbetreff
                // becomes null instead of the projected empty string. If the table holds duplicate
                // AnlagenNr rows, the first returned row wins.
                dtoAktivitaet.Vorgangsbetreff = anlagennummern.FirstOrDefault(a => a.Key == dtoAktivitaet.VorgangsNr).Value;
            }
        }

        // Group installations use a separate table, so their numbers are collected and resolved
        // apart from plain installations.
        var wartungsVorgaenge2 = aktiviteaten.Where(a => a.Vorgang == AktivitaetVorgangsart.Wartung && a.Anlagenart == Anlagenart.Gruppenanlage)
            .Select(a => a.VorgangsNr).Distinct().ToList();
        //alle Anlagennummern
        if (wartungsVorgaenge2.Any()) {
            var anlagennummern2 = await LoadWartunggruppenanlagenBezeichnungAsync(wartungsVorgaenge2);

            foreach (var dtoAktivitaet in aktiviteaten.Where(a => a.Vorgang == AktivitaetVorgangsart.Wartung && a.Anlagenart == Anlagenart.Gruppenanlage)) {
                dtoAktivitaet.Vorgangsbetreff = anlagennummern2.FirstOrDefault(a => a.Key == dtoAktivitaet.VorgangsNr).Value;
            }
        }

        // Frame installations are handled the same way; maintenance activities with Anlagenart
        // Undefiniert match none of the three branches and keep the projected empty string.
        var wartungsVorgaenge3 = aktiviteaten.Where(a => a.Vorgang == AktivitaetVorgangsart.Wartung && a.Anlagenart == Anlagenart.Rahmenanlage)
            .Select(a => a.VorgangsNr).Distinct().ToList();
        //alle Anlagennummern
        if (wartungsVorgaenge3.Any()) {
            var anlagennummern3 = await LoadWartungrahmenanlagenBezeichnungAsync(wartungsVorgaenge3);

            foreach (var dtoAktivitaet in aktiviteaten.Where(a => a.Vorgang == AktivitaetVorgangsart.Wartung && a.Anlagenart == Anlagenart.Rahmenanlage)) {
                dtoAktivitaet.Vorgangsbetreff = anlagennummern3.FirstOrDefault(a => a.Key == dtoAktivitaet.VorgangsNr).Value;
            }
        }

        return aktiviteaten;
    }
  
    /// <summary>
    /// Builds the mapping configuration before querying, and restricts other users' activities
    /// according to the passed right and the current login.
    /// </summary>
    public async Task<DtoAktivitaet> LoadAktivitaetByIdAsync(int aktivitaetenId, DtoRecht rechtAufNichtEigeneAktivitaeten) {
        _logger.LogTrace("{Method} ({aktivitaetenId}, {rechtAufNichtEigeneAktivitaeten})", nameof(LoadAktivitaetByIdAsync), aktivitaetenId,
            rechtAufNichtEigeneAktivitaeten);
        var configProvider = await MapAktivitaetenAsync();
        var aktivitaet = await _ctx.WflowAktivitaeten.Where(a => a.AktivitaetenId == aktivitaetenId)
            .WhereRechtAufNichtEigeneAktivtaeten(rechtAufNichtEigeneAktivitaeten, _benutzerContext.Anmeldekuerzel)
            .ProjectTo<DtoAktivitaet>(configProvider).FirstOrDefaultAsync();

        // A missing id and an activity hidden by the rights filter both end up here, with the same
        // exception.
        if (aktivitaet == null) {
            throw new AlvedorDataException($"Die angeforderte Aktivität mit Id \"{aktivitaetenId}\" konnte nicht gefunden werden.");
        }

        if (aktivitaet.Vorgang != AktivitaetVorgangsart.Wartung) {
            return aktivitaet;
        }


        // Without a VorgangsNr there is nothing to look up, so the projected value stays.
        if (aktivitaet.VorgangsNr != null) {
            // Each branch queries with a one-element list; an empty result gives a default pair,
            // whose Value is null. An Anlagenart outside the three cases keeps the current value.
            aktivitaet.Vorgangsbetreff = aktivitaet.Anlagenart switch {
                Anlagenart.Anlage => (await LoadWartunganlagenBezeichnungAsync(new List<string> { aktivitaet.VorgangsNr })).FirstOrDefault().Value,
                Anlagenart.Gruppenanlage => (await LoadWartunggruppenanlagenBezeichnungAsync(new List<string> { aktivitaet.VorgangsNr })).FirstOrDefault().Value,
                Anlagenart.Rahmenanlage => (await LoadWartungrahmenanlagenBezeichnungAsync(new List<string> { aktivitaet.VorgangsNr })).FirstOrDefault().Value,
                _ => aktivitaet.Vorgangsbetreff
            };
        }

        return aktivitaet;
    }

    /// <summary>
    /// Built per call because the benefit fields and info mappings depend on the loaded rights
    /// levels and the current Anmeldekuerzel; a cached configuration would carry one user's rights
    /// into another user's query.
    /// </summary>
    private async Task<global::AutoMapper.IConfigurationProvider> MapAktivitaetenAsync() {
        _logger.LogTrace("{Method} ()", nameof(MapAktivitaetenAsync));
        var levels = await _aktivitaetenRechtService.LoadAllAktivitaetenArtRechteAsync();
        return _mapperConfigurationFactory.Create(cfg => {
            // The nested conditional casts to the subtype for each Vorgang to reach its
            // navigation. Maintenance and any other kind fall through to an empty string, which
            // the loaders overwrite later. For addresses, Vorname "X" and Name "Y  " give "X Y". A
            // null Anlagenart is mapped to Undefiniert, so the loaders' switches take their
            // default path.
            cfg.CreateMap<WflowAktivitaeten, DtoAktivitaet>()
                .ForMember(a => a.Vorgangsbetreff, opt => opt.MapFrom(a =>
                    a.Vorgang == AktivitaetVorgangsart.Projekt
                        ? ((WflowAktivitaetenProjekt)a).Projekt.ProjBezeichnung
                        : a.Vorgang == AktivitaetVorgangsart.Regie
                            ? ((WflowAktivitaetenRegie)a).Regie.ProjBezeichnung
                            : a.Vorgang == AktivitaetVorgangsart.Adresse
                                ? ((WflowAktivitaetenAdresse)a).Adresse.Vorname + " " + ((WflowAktivitaetenAdresse)a).Adresse.Name.Trim()
                                : a.Vorgang == AktivitaetVorgangsart.Bestellung
                                    ? ((WflowAktivitaetenBestellung)a).Bestellung.Bezeichnung
                                    : a.Vorgang == AktivitaetVorgangsart.Eingangsrechnung
                                        ? ((WflowAktivitaetenEingangsrechnung)a).Eingangsrechnung.Bezeichnung
                                        : string.Empty))
                .MapBenutzerfelder(levels)
                .MapInfos(_benutzerContext.Anmeldekuerzel, levels)
                .ForMember(a => a.Anlagenart,
                    opt => opt.MapFrom(e => e.Anlagenart.GetValueOrDefault(Anlagenart.Undefiniert)));

            // A missing Anrede maps to an empty string instead of following a null navigation.
            cfg.CreateMap<AdrAdressen, DtoAktivitaetAdresse>().ForMember(a => a.Anrede, opt =>
                opt.MapFrom(e => e.Anrede == null ? string.Empty : e.Anrede.Anrede));
            // These plain name-based maps cover nested member types of the DTOs, which ProjectTo
            // needs in order to project those members.
            cfg.CreateMap<AdrAnsprechpartner, DtoAnsprechpartner>();
            cfg.CreateMap<AdrAnreden, DtoAnrede>();
            cfg.CreateMap<AdrOrte, DtoOrt>();
            cfg.CreateMap<AdrKontakte, DtoKontakt>();
            cfg.CreateMap<WflowUsers, DtoUserInformiert>();
            cfg.CreateMap<WflowHilfreich, DtoHilfreich>();
            cfg.CreateMap<WflowInfos, DtoInfoEintrag>();
            cfg.CreateMap<MontStrgTermine, DtoTerminBase>();
        });
    }
    
    /// <summary>
    /// Lädt den Key-Value-Pair der anlagennummern und den dazugehörigen Bezeichnungen
    /// </summary>
    private async Task<List<KeyValuePair<string, string>>> LoadWartunganlagenBezeichnungAsync(List<string> anlagennummern){
        // The list Contains becomes a set filter in the query; the result can have fewer pairs
        // than requested numbers and has no guaranteed order.
        return await _ctx.WartungAnlagen.Where(a => anlagennummern.Contains(a.AnlagenNr)).Select(a => new KeyValuePair<string, string>(a.AnlagenNr, a.Bezeichnung)).ToListAsync();
    }
    
    private async Task<List<KeyValuePair<string, string>>> LoadWartunggruppenanlagenBezeichnungAsync(List<string> anlagennummern){
        // Same lookup against group installations, keyed by AnlagenNr.
        return await _ctx.WartungGruppenanlagen.Where(a => anlagennummern.Contains(a.AnlagenNr)).Select(a => new KeyValuePair<string, string>(a.AnlagenNr, a.Bezeichnung)).ToListAsync();
    }
    
    private async Task<List<KeyValuePair<string, string>>> LoadWartungrahmenanlagenBezeichnungAsync(List<string> anlagennummern){
        // Same lookup against frame installations; all three helpers return raw pairs and leave
        // matching to the callers.
        return await _ctx.WartungRahmenanlagen.Where(a => anlagennummern.Contains(a.AnlagenNr)).Select(a => new KeyValuePair<string, string>(a.AnlagenNr, a.Bezeichnung)).ToListAsync();
    }
}
