/*
 * Mirrors a saved activity or address into Elasticsearch when indexing for that area is switched
 * on. Each method first checks the factory's per-area flag and then copies the entity into a
 * search document. It then resolves the database path of the matching database family. Finally it
 * passes the document and that path to a newly created index service. A missing path is logged and
 * the push is skipped, and errors from the indexing call are logged rather than thrown.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.EntityFramework;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Services.Contracts;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services
{
    internal class ElasticSearchPushService : IElasticSearchPushService
    {
        private readonly ILogger<ElasticSearchPushService> _logger;
        private readonly IElasticSearchServiceFactory _elasticSearchServiceFactory;
        private readonly IDbConnectionStringHelper _dbConnectionStringHelper;

        public ElasticSearchPushService(
            ILogger<ElasticSearchPushService> logger,
            IElasticSearchServiceFactory elasticSearchServiceFactory,
            IDbConnectionStringHelper dbConnectionStringHelper)
        {
            _logger = logger;
            _elasticSearchServiceFactory = elasticSearchServiceFactory;
            _dbConnectionStringHelper = dbConnectionStringHelper;
        }

        public async Task TryPushAktivitaetToElasticsearch(WflowAktivitaeten aktivitaet)
        {
            _logger.LogTrace("{Method} ({aktivitaet})", nameof(TryPushAktivitaetToElasticsearch), aktivitaet.AktivitaetenId);

            // The factory reads this flag from its ini file on every access, so changing the file
            // takes effect on the next push.
            if (!_elasticSearchServiceFactory.IsElasticSearchAktivitaetenAktiv)
            {
                return;
            }

            // A null ArtId or Status becomes 0. Editdate falls back from the change date to the
            // capture date and then to the current local time, so a never-edited record uses its
            // capture date.
            var esAktivitaet = new DtoAktivitaet
            {
                AktivitaetenId = aktivitaet.AktivitaetenId,
                AdrNrGes = aktivitaet.AdrNrGes,
                Art = aktivitaet.ArtId ?? default,
                Betreff = aktivitaet.Betreff,
                Status = (int)(aktivitaet.Status ?? default),
                Editdate = aktivitaet.DatumAenderung ?? aktivitaet.DatumErfasst ?? DateTime.Now,
                Eigentuemer = aktivitaet.EigentuemerId,
                VorgangsNr = aktivitaet.VorgangsNr,
                VorgangsNr2 = aktivitaet.VorgangsNr2
            };

            // The path string is also passed to IndexDocumentAsync, so an empty result stops the
            // push after logging instead of indexing without it.
            string? dbConnectionAktivitaeten = _dbConnectionStringHelper.GetDatenbankPfadForDbFamily(DatabaseFamily.Aktivitaetenmanagement);
            if (string.IsNullOrEmpty(dbConnectionAktivitaeten))
            {
                _logger.LogError("Der Datenbankpfad für die Aktivitäten-DB konnnte für die ElasticSearch-Indexierung nicht ermittelt werden.");
                return;
            }

            // The index service is created outside the try block. Configuration errors from the
            // factory, such as a missing ElasticServer entry, therefore reach the caller. Only the
            // indexing call itself is guarded.
            var indexService = await _elasticSearchServiceFactory.CreateIndexServiceAsync();
            try
            {
                // The activity id, converted to text, serves as the document id, and Editdate is
                // passed alongside it.
                await indexService.IndexDocumentAsync(esAktivitaet, esAktivitaet.AktivitaetenId.ToString(), esAktivitaet.Editdate, dbConnectionAktivitaeten);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
        }

        public async Task TryPushAdresseToElasticsearch(AdrAdressen adresse)
        {
            _logger.LogTrace("{Method} ({adresse})", nameof(TryPushAdresseToElasticsearch), adresse.AdrNrGes);

            if (!_elasticSearchServiceFactory.IsElasticSearchAdressenAktiv)
            {
                return;
            }

            var esAdresse = new DtoAdresse
            {
                AdrNrGes = adresse.AdrNrGes,
                Name = adresse.Name,
                Vorname = adresse.Vorname,
                Zusatz = adresse.Zusatz,
                Strasse = adresse.Strasse,
                Editdate = adresse.DatumAenderung ?? adresse.DatumErfasst ?? DateTime.Now
            };

            string? dbConnectionAdressen = _dbConnectionStringHelper.GetDatenbankPfadForDbFamily(DatabaseFamily.Adressen);
            if (string.IsNullOrEmpty(dbConnectionAdressen))
            {
                _logger.LogError("Der Datenbankpfad für die Adressen-DB konnnte für die ElasticSearch-Indexierung nicht ermittelt werden.");
                return;
            }

            var indexService = await _elasticSearchServiceFactory.CreateIndexServiceAsync();
            try
            {
                // Addresses use AdrNrGes as the document id, with the same date and path arguments
                // as activities.
                await indexService.IndexDocumentAsync(esAdresse, esAdresse.AdrNrGes, esAdresse.Editdate, dbConnectionAdressen);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
        }
    }
}
