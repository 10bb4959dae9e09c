/*
 * Counts and lists activities by querying an Elasticsearch-backed search service. Both public
 * methods first load the user's Aktivitaetenverwaltung right, and its level decides whether the
 * query is limited to activities owned by the logged-in user. The private helpers then build a
 * DtoSearchParameterAktivitaet from the search terms and filters, get a new search service from
 * the factory for each query, and run it. Counting runs one query per status and keeps only the
 * total, while listing runs one paged query and maps each hit to its activity id and relevance
 * score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Suche.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Aktivitaet.Suche
{
    internal class AktivitaetenSucheElasticSearchHelperService : AktivitaetenSucheHelperServiceBase, IAktivitaetenSucheElasticSearchHelperService
    {
        private readonly ILogger<AktivitaetenSucheElasticSearchHelperService> _logger;
        private readonly IRechtService _rechtService;
        /// <summary>
        /// Creates a new search service for every query; no service instance is kept between calls.
        /// </summary>
        private readonly IElasticSearchServiceFactory _elasticSearchServiceFactory;
        private readonly IBenutzerContext _benutzerContext;

        public AktivitaetenSucheElasticSearchHelperService(ILogger<AktivitaetenSucheElasticSearchHelperService> logger, IRechtService rechtService, IElasticSearchServiceFactory elasticSearchServiceFactory, IBenutzerContext benutzerContext)
        {
            _logger = logger;
            _rechtService = rechtService;
            _elasticSearchServiceFactory = elasticSearchServiceFactory;
            _benutzerContext = benutzerContext;
        }

        public async Task<(int, int)> CountAktivitaetenAsync(Dictionary<string, Expression<Func<WflowAktivitaeten, string, bool>>> filterTypes, DtoAktivitaetenverwaltungSuche suche)
        {
            _logger.LogTrace("{Method} ({filterTypes}, {@suche})", nameof(CountAktivitaetenAsync), filterTypes, suche);
            // Two separate queries follow, open then done, and each long total is narrowed to int
            // for the returned tuple.
            var rechtAufNichtEigeneAktivitaeten = await _rechtService.LoadRechtByIdAsync(Recht.Aktivitaetenverwaltung);
            var offen = (int)await GetAnzahlAsync(suche, rechtAufNichtEigeneAktivitaeten, AktivitaetConditionStatus.Offen);
            var abgeschlossen = (int)await GetAnzahlAsync(suche, rechtAufNichtEigeneAktivitaeten, AktivitaetConditionStatus.Erledigt);
            return (offen, abgeschlossen);
        }

        public async Task<(IEnumerable<int>, Dictionary<int, double>)> GetAktivitaetenIdsForSearchAsync(
            Dictionary<string, Expression<Func<WflowAktivitaeten, string, bool>>> filterTypes, DtoAktivitaetenverwaltungSuche suche)
        {
            _logger.LogTrace("{Method} ({filterTypes}, {@suche})", nameof(GetAktivitaetenIdsForSearchAsync), filterTypes, suche);
            var rechtAufNichtEigeneAktivitaeten = await _rechtService.LoadRechtByIdAsync(Recht.Aktivitaetenverwaltung);
            var aktivitaetIds = await GetAllAktivitaetIdsByFilteredSucheAsync(suche, rechtAufNichtEigeneAktivitaeten);
            // The Keys view of the same dictionary serves as the id sequence, so both tuple items
            // describe the same hits.
            var aktivitaetenIds = aktivitaetIds.Keys;
            return (aktivitaetenIds, aktivitaetIds);
        }

        private async Task<long> GetAnzahlAsync(DtoSucheBase suche, DtoRecht rechtAufNichtEigeneAktivitaeten, AktivitaetConditionStatus aktivitaetConditionStatus)
        {
            _logger.LogTrace("{Method} ({@suche}, {rechtAufNichtEigeneAktivitaeten}, {aktivitaetConditionStatus})",
                nameof(GetAnzahlAsync), suche, rechtAufNichtEigeneAktivitaeten.Level, aktivitaetConditionStatus);
            var searchService = await _elasticSearchServiceFactory.CreateSearchServiceAsync();
            // Any right level above Kein leaves Eigentuemer null and lifts the owner restriction;
            // with Kein, only activities of the current user's login abbreviation are counted.
            // Search terms are joined with single spaces, so Begriffe ["Angebot", "Mai"] becomes
            // "Angebot Mai". No Count or Offset is set because only the total is read.
            var searchParameter = new DtoSearchParameterAktivitaet
            {
                Einschraenkung = new DtoAktivitaetCondition
                {
                    Eigentuemer = rechtAufNichtEigeneAktivitaeten.Level > RechtLevel.Kein ? null : _benutzerContext.Anmeldekuerzel,
                    Status = aktivitaetConditionStatus
                },
                Suchbegriff = string.Join(" ", suche.Begriffe)
            };

            // Filters are attached only when the list has entries. The Select is deferred, so
            // suche.Filter is read again whenever Filters is enumerated.
            if (suche.Filter.Any())
            {
                searchParameter.Einschraenkung.Filters = suche.Filter.Select(f => new DtoConditionFilter
                {
                    Typ = f.Type,
                    Value = f.Wert
                });
            }

            try
            {
                var result = await searchService.SearchAsync(searchParameter);
                return result.Total;
            }
            catch (Exception e)
            {
                // A failing search is rethrown as AlvedorInvalidOperationException with the same
                // message and the original as inner exception; creating the service above is
                // outside this wrapping.
                throw new AlvedorInvalidOperationException(e.Message, e);
            }
        }

        private async Task<Dictionary<int, double>> GetAllAktivitaetIdsByFilteredSucheAsync(DtoAktivitaetenverwaltungSuche suche, DtoRecht rechtAufNichtEigeneAktivitaeten)
        {
            _logger.LogTrace("{Method} ({@suche}, {rechtAufNichtEigeneAktivitaeten})",
                nameof(GetAllAktivitaetIdsByFilteredSucheAsync), suche, rechtAufNichtEigeneAktivitaeten.Level);
            var searchService = await _elasticSearchServiceFactory.CreateSearchServiceAsync();
            // Filtertyp is cast to AktivitaetConditionStatus. Alle becomes a null Status, so no
            // status restriction is sent, and any other value limits the query to that status.
            // Count and Offset pass the caller's paging on to the query.
            var searchParameter = new DtoSearchParameterAktivitaet
            {
                Einschraenkung = new DtoAktivitaetCondition
                {
                    Eigentuemer = rechtAufNichtEigeneAktivitaeten.Level > RechtLevel.Kein ? null : _benutzerContext.Anmeldekuerzel,
                    Status = (AktivitaetConditionStatus)suche.Filtertyp == AktivitaetConditionStatus.Alle ? null : (AktivitaetConditionStatus)suche.Filtertyp
                },
                Suchbegriff = string.Join(" ", suche.Begriffe),
                Count = suche.Count,
                Offset = suche.Offset
            };

            if (suche.Filter.Any())
            {
                searchParameter.Einschraenkung.Filters = suche.Filter.Select(f => new DtoConditionFilter
                {
                    Typ = f.Type,
                    Value = f.Wert
                });
            }

            try
            {
                var result = await searchService.SearchAsync(searchParameter);
                // Each hit becomes an entry from AktivitaetenId to Score. A duplicate id makes
                // ToDictionary throw ArgumentException, which the catch below wraps like any other
                // search error.
                return result.Treffer.ToDictionary(t => t.Ergebnis.AktivitaetenId, t => t.Score);
            }
            catch (Exception e)
            {
                throw new AlvedorInvalidOperationException(e.Message, e);
            }
        }
    }
}
