/*
 * Loads activity records from the database context and returns them as DtoAktivitaet objects,
 * which AutoMapper's ProjectTo builds inside the query. Both public loaders first await
 * MapAktivitaetenAsync, which reads the rights levels per activity type and builds a fresh mapper
 * configuration from them. Because the current user's Anmeldekuerzel and those rights are bound
 * into that configuration, it is built again on each call. The single-item loader also applies the
 * rights filter for other users' activities and throws if nothing matches.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.Execution;
using AutoMapper.Internal;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Aktivitaetenverwaltung;

/// <summary>
///     AktivitaetenverwaltungWartungServiceWwv1 übergangsweise eine Kopie von AktivitaetenverwaltungService
/// </summary>
internal class AktivitaetenverwaltungWartungServiceWwv1 : IAktivitaetenverwaltungWartungService
{
    /// <summary>
    /// Log entries are written under the AktivitaetenverwaltungService category, not this class's
    /// own name.
    /// </summary>
    private readonly ILogger<AktivitaetenverwaltungService> _logger;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IAktivitaetenRechtService _aktivitaetenRechtService;

    public AktivitaetenverwaltungWartungServiceWwv1(
        ILogger<AktivitaetenverwaltungService> logger,
        IBenutzerContext benutzerContext,
        IAlvedorContext ctx,
        IMapperConfigurationFactory mapperConfigurationFactory, 
        IAktivitaetenRechtService aktivitaetenRechtService) =>
        (_logger, _benutzerContext, _ctx, _mapperConfigurationFactory, _aktivitaetenRechtService) =
        (logger, benutzerContext, ctx, mapperConfigurationFactory, aktivitaetenRechtService);

    ///<inheritdoc/>
    public async Task<IEnumerable<DtoAktivitaet>> LoadAktivitaetenByIdsAsync(IEnumerable<int> aktivitaetenIds)
    {
        _logger.LogTrace("{Method} ({aktivitaetenIds})", nameof(LoadAktivitaetenByIdsAsync), aktivitaetenIds);

        // The configuration must exist before the query, because ProjectTo turns it into the
        // query's select expression.
        IConfigurationProvider mapperConfiguration = await MapAktivitaetenAsync();

        // Contains becomes an IN filter, so an empty id list gives an empty result. Ids with no
        // matching row are simply absent, and a repeated id still yields one row. Results are
        // sorted by descending id, not in the order of the input.
        return await _ctx.WflowAktivitaeten
            .TagWith("Aktivitaeten zu allen Ids")
            .Where(a => aktivitaetenIds.Contains(a.AktivitaetenId))
            .OrderByDescending(a => a.AktivitaetenId)
            .ProjectTo<DtoAktivitaet>(mapperConfiguration)
            .ToListAsync();
    }

    ///<inheritdoc/>
    public async Task<DtoAktivitaet> LoadAktivitaetByIdAsync(int aktivitaetenId, DtoRecht rechtAufNichtEigeneAktivitaeten)
    {
        _logger.LogTrace("{Method} ({aktivitaetenId}, {rechtAufNichtEigeneAktivitaeten})", nameof(LoadAktivitaetByIdAsync), aktivitaetenId, rechtAufNichtEigeneAktivitaeten);

        IConfigurationProvider mapperConfiguration = await MapAktivitaetenAsync();

        // The rights filter runs after the id filter and receives the user's Anmeldekuerzel. An
        // activity the user may not see is therefore dropped just like a missing one.
        DtoAktivitaet? aktivitaet = await _ctx.WflowAktivitaeten
            .Where(a => a.AktivitaetenId == aktivitaetenId)
            .WhereRechtAufNichtEigeneAktivtaeten(rechtAufNichtEigeneAktivitaeten, _benutzerContext.Anmeldekuerzel)
            .ProjectTo<DtoAktivitaet>(mapperConfiguration)
            .FirstOrDefaultAsync();

        // Both an unknown id and a denied activity end here. Callers get an exception, never null.
        if (aktivitaet is null)
        {
            throw new AlvedorDataException($"Die angeforderte Aktivität mit Id \"{aktivitaetenId}\" konnte nicht gefunden werden.");
        }

        return aktivitaet;
    }

    /// <summary>
    /// Builds the mapping configuration shared by both loaders. It awaits the rights lookup first,
    /// because MapBenutzerfelder and MapInfos take the rights levels as input.
    /// </summary>
    private async Task<IConfigurationProvider> MapAktivitaetenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(MapAktivitaetenAsync));

        // Rights levels keyed by an int, which MapBenutzerfelder and MapInfos consume.
        Dictionary<int, RechtLevel> rechtLevels = await _aktivitaetenRechtService.LoadAllAktivitaetenArtRechteAsync();

        return _mapperConfigurationFactory.Create(
            cfg =>
            {
                // Vorgangsbetreff compares Vorgang as an int with each AktivitaetVorgangsart value
                // and casts to the matching subtype to read its title. For example, an Adresse
                // activity with an empty Vorname and the Name "Muster" gives " Muster", which Trim
                // reduces to "Muster". Any other Vorgang value gives an empty string. A null
                // Anlagenart is mapped to (Anlagenart)(-1).
                cfg.CreateMap<WflowAktivitaeten, DtoAktivitaet>()
                    .ForMember(a => a.Vorgangsbetreff,
                        opt => opt.MapFrom(a =>
                            (int)a.Vorgang == (int)AktivitaetVorgangsart.Projekt
                                ? ((WflowAktivitaetenProjekt)a).Projekt.ProjBezeichnung
                                : (int)a.Vorgang == (int)AktivitaetVorgangsart.Regie
                                    ? ((WflowAktivitaetenRegie)a).Regie.ProjBezeichnung
                                    : (int)a.Vorgang == (int)AktivitaetVorgangsart.Wartung
                                        ? ((WflowAktivitaetenWartAnlage)a).WartungsAnlage.Bezeichnung
                                        : (int)a.Vorgang == (int)AktivitaetVorgangsart.Adresse
                                            ? (((WflowAktivitaetenAdresse)a).Adresse.Vorname + " " + ((WflowAktivitaetenAdresse)a).Adresse.Name).Trim()
                                            : (int)a.Vorgang == (int)AktivitaetVorgangsart.Bestellung
                                                ? ((WflowAktivitaetenBestellung)a).Bestellung.Bezeichnung
                                                : (int)a.Vorgang == (int)AktivitaetVorgangsart.Eingangsrechnung
                                                    ? ((WflowAktivitaetenEingangsrechnung)a).Eingangsrechnung.Bezeichnung
                                                    : string.Empty))
                    .MapBenutzerfelder(rechtLevels)
                    .MapInfos(_benutzerContext.Anmeldekuerzel, rechtLevels)
                    .ForMember(a => a.Anlagenart, opt => opt.MapFrom(e => e.Anlagenart.GetValueOrDefault((Anlagenart)(-1))));

                // A null Anrede navigation becomes an empty string rather than null.
                cfg.CreateMap<AdrAdressen, DtoAktivitaetAdresse>()
                    .ForMember(a => a.Anrede, opt => opt.MapFrom(e => e.Anrede == null ? string.Empty : e.Anrede.Anrede));
                // ProjectTo uses these maps for destination members of address-related types.
                cfg.CreateMap<AdrAnsprechpartner, DtoAnsprechpartner>();
                cfg.CreateMap<AdrAnreden, DtoAnrede>();
                cfg.CreateMap<AdrOrte, DtoOrt>();
                cfg.CreateMap<AdrKontakte, DtoKontakt>();

                // These maps cover informed users, helpful marks, info entries and appointments,
                // for use by nested projections.
                cfg.CreateMap<WflowUsers, DtoUserInformiert>();
                cfg.CreateMap<WflowHilfreich, DtoHilfreich>();
                cfg.CreateMap<WflowInfos, DtoInfoEintrag>();
                cfg.CreateMap<Alvedor.Api.Model.Entities.Termindaten.MontStrgTermine, DtoTerminBase>();
            }
        );
    }
}
