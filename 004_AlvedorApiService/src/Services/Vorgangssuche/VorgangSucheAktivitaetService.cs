/*
 * Runs the activity part of the process search: each call first checks with the base class's
 * KannSuchenAsync whether a search may run, then asks the base class's SucheHelper for counts or
 * for matching activity ids. CountAsync returns only the number of open plus completed hits.
 * SearchAsync loads the matching WflowAktivitaeten rows, projects them into result DTOs through a
 * mapping configuration built on each call, and re-sorts them in memory. The constructor passes
 * logging, rights, helper-factory and Elasticsearch dependencies to AktivitaetenSuchServiceBase.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Aktivitaet.Suche;
using Alvedor.Api.Service.Services.Aktivitaet.Suche.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

internal class VorgangSucheAktivitaetService : AktivitaetenSuchServiceBase, IVorgangSucheService
{
    #region Properties

    public IEnumerable<LookupType> Type { get; } = [LookupType.Aktivitaet];

    #endregion

    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IAlvedorContext _ctx;

    public VorgangSucheAktivitaetService(
        ILogger<VorgangSucheAktivitaetService> logger,
        IAktivitaetenSucheHelperFactoryService aktivitaetenSucheHelperFactoryService,
        IRechtService rechtService,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IAlvedorContext ctx,
        IElasticSearchServiceFactory elasticSearchServiceFactory) : base(logger, rechtService, aktivitaetenSucheHelperFactoryService, elasticSearchServiceFactory)
    {
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _ctx = ctx;
    }

    #region IVorgangsSucheService

    /// <summary>
    /// Exposes the names of the base class's filter dictionary as the filter types this service
    /// offers.
    /// </summary>
    IEnumerable<string> IVorgangSucheService.FilterType =>
        FilterTypes.Keys.AsEnumerable();

    public async Task<DtoVorgangSucheErgebnisKategorie> CountAsync(DtoVorgangSucheAnzahl suche)
    {
        Logger.LogTrace("{Method} ({@suche})", nameof(CountAsync), suche);
        var suchParam = new DtoAktivitaetenverwaltungSuche { Suchbegriff = suche.Suchbegriff };

        // When the check fails, an empty category is returned, so its Anzahl keeps its default
        // value.
        if (!await KannSuchenAsync(suchParam)) return new DtoVorgangSucheErgebnisKategorie();

        var anzahlErgebnisse = await SucheHelper.CountAktivitaetenAsync(FilterTypes, suchParam);

        // Name stays null and the count adds both states, e.g. 3 open and 5 completed activities
        // give Anzahl 8.
        return new DtoVorgangSucheErgebnisKategorie
        {
            Name = null,
            Anzahl = anzahlErgebnisse.offen + anzahlErgebnisse.erledigt
        };
    }

    public async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> SearchAsync(DtoVorgangSuche suche)
    {
        Logger.LogTrace("{Method} ({@suche})", nameof(SearchAsync), suche);
        var suchParam = new DtoAktivitaetenverwaltungSuche
        {
            Suchbegriff = suche.Suchbegriff,
            Count = suche.Count,
            Offset = suche.Offset
        };

        // Returns an empty sequence instead of null when the search is not allowed.
        if (!await KannSuchenAsync(suchParam)) return [];

        (IEnumerable<int> aktivitaetIds, Dictionary<int, double>? sortingDictionary) = await SucheHelper
            .GetAktivitaetenIdsForSearchAsync(
                FilterTypes,
                suchParam);

        // Vorgangsnummer and Bezugsnummer both carry the activity id as text (id 4711 gives
        // "4711"), and Bezugsart is always Aktivitaet for these results.
        var config = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.CreateMap<WflowAktivitaeten, DtoVorgangSucheErgebnisAktivitaet>()
                .ForMember(d => d.AktivitaetId, opt => opt.MapFrom(e => e.AktivitaetenId))
                .ForMember(dto => dto.Vorgangsnummer, opt => opt.MapFrom(a => a.AktivitaetenId.ToString()))
                .ForMember(dto => dto.Vorgangsbezeichnung, opt => opt.MapFrom(a => a.Betreff))
                .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(a => a.AktivitaetenId.ToString()))
                .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(_ => Bezugsart.Aktivitaet))
                .ForMember(a => a.Hauptadresse, opt => opt.MapFrom(e => e.AdrNrGes))
                .ForMember(a => a.Art, opt => opt.MapFrom(e => e.Art.Art))
                .ForMember(a => a.Hauptvorgang, opt => opt.MapFrom(e => e.VorgangsNr))
                .ForMember(a => a.Zustaendig, opt => opt.MapFrom(e => e.EigentuemerId));
        });

        // Contains on the id list filters on the given ids, and ProjectTo builds the select from
        // the map above, so only mapped columns are read; the database gives no order, hence the
        // sort below.
        var ergebnisse = await _ctx.WflowAktivitaeten
            .Where(a => aktivitaetIds.Contains(a.AktivitaetenId))
            .ProjectTo<DtoVorgangSucheErgebnisAktivitaet>(config)
            .ToListAsync();

        // With a score dictionary, results are ordered by each id's score, highest first; without
        // one, they are ordered by activity id, descending.
        return sortingDictionary is not null
            ? ergebnisse.OrderByDescending(a => sortingDictionary[a.AktivitaetId])
            : ergebnisse.OrderByDescending(a => a.AktivitaetId);
    }

    #endregion
}
