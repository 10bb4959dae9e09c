/*
 * Runs searches, counts and single-document lookups against Elasticsearch for one connection and
 * mandant fixed at construction. Each call creates a fresh client from the stored host, port and
 * credentials. QueryLocatorService then fills in the query, and the request goes to the index
 * named by the lowercased Index value. A failed response becomes an Exception carrying the
 * transport exception's message, or a fixed German text when there is none or the server fails the
 * product check.
 */
using Elastic.Clients.Elasticsearch;
using Elastic.Clients.Elasticsearch.Core.Search;
using Alvedor.ElasticSearch.Library.Factories;
using Alvedor.ElasticSearch.Library.Factories.Contracts;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Dto.Suchergebnis;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;
using Alvedor.ElasticSearch.Library.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.ElasticSearch.Library.Services
{
	public class SearchService : ISearchService
	{
		private readonly string _apiHostname;
		private readonly string _apiPort;
		private readonly string _elasticUsername;
		private readonly string _elasticPassword;
		private readonly string _mandant;

		private readonly IElasticClientFactory _elasticClientFactory;
		private readonly IQueryService _queryService;

		/// <summary>
		/// Only the hostname is required. The other settings default to empty strings and reach the
		/// client factory unchanged on every call.
		/// </summary>
		public SearchService(string apiHostname, string apiPort = "", string elasticUsername = "", string elasticPassword = "", string mandant = "")
		{
			_apiHostname = apiHostname;
			_apiPort = apiPort;
			_elasticUsername = elasticUsername;
			_elasticPassword = elasticPassword;
			_mandant = mandant;
			_queryService = new QueryLocatorService(new FieldMapperFactory());
			_elasticClientFactory = new ElasticClientFactory();
		}

		public async Task<DtoSuchergebnisContainer<TResult>> SearchAsync<TResult, TFeld, TCondition>(DtoSearchParameter<TResult, TFeld, TCondition> searchParameter) where TResult : DtoDocument where TFeld : struct
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort,
				_elasticUsername, _elasticPassword);

			// Requests only the _source fields named by TResult's properties, lowercased to match
			// the index fields, and leaves out mandanten. For example, properties Id and Mandanten
			// give an include list of just "id".
			var sourceFilter = new SourceFilter { Includes = typeof(TResult).GetProperties().Select(p => p.Name.ToLower()).Where(n => !string.Equals(n, "Mandanten", StringComparison.CurrentCultureIgnoreCase)).ToArray() };

			// Count and Offset become size and from, so Count 20 with Offset 40 returns the hits
			// at positions 41 to 60.
			var searchResponse = await elasticClient.SearchAsync<TResult>(s => s
					.Index(searchParameter.Index.ToString().ToLower())
					.Source(new SourceConfig(sourceFilter))
					.Size(searchParameter.Count)
					.From(searchParameter.Offset)
					.Query(q => _queryService.BuildSearchQuery(q, searchParameter, _mandant)))
				.ConfigureAwait(false);

			if (!searchResponse.IsSuccess())
			{
				// Keeps the original exception as InnerException, so callers can still inspect the
				// underlying error.
				var message = searchResponse.ApiCallDetails.OriginalException?.Message ?? "Unbekannter Fehler bei der Suche mit ElasticSearch";
				if (searchResponse.ApiCallDetails.OriginalException is UnsupportedProductException) message = "Der ALVEDOR ElasticSearch-Dienst ist zur Zeit nicht erreichbar. Bitte prüfen Sie Ihre Verbindung bzw. den Status des Dienstes.";
				throw new Exception(message, searchResponse.ApiCallDetails.OriginalException);
			}

			// Treffer is a deferred Select over the hits, so it is re-projected on each
			// enumeration. A hit without a score gets 0.
			var result = new DtoSuchergebnisContainer<TResult>
			{
				Took = searchResponse.Took,
				Total = searchResponse.Total,
				Treffer = searchResponse.Hits.Select(h => new DtoSuchergebnis<TResult>
				{
					DokumentenId = h.Id,
					Ergebnis = h.Source,
					Score = h.Score.GetValueOrDefault()
				})
			};

			return result;
		}

		public async Task<long> CountAsync<TDocument, TFeld, TCondition>(DtoSearchParameter<TDocument, TFeld, TCondition> searchParameter) where TDocument : DtoDocument where TFeld : struct
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort,
				_elasticUsername, _elasticPassword);

			// Uses the same query as SearchAsync but without paging or source filtering, so the
			// count covers every matching document.
			var response = await elasticClient.CountAsync<TDocument>(s => s
					.Indices(searchParameter.Index.ToString().ToLower())
					.Query(q => _queryService.BuildSearchQuery(q, searchParameter, _mandant)))
				.ConfigureAwait(false);

			if (!response.IsSuccess())
			{
				var message = response.ApiCallDetails.OriginalException?.Message ?? "Unbekannter Fehler beim Ermitteln der Dokumentenanzahl mit ElasticSearch";
				if (response.ApiCallDetails.OriginalException is UnsupportedProductException) message = "Der ALVEDOR ElasticSearch-Dienst ist zur Zeit nicht erreichbar. Bitte prüfen Sie Ihre Verbindung bzw. den Status des Dienstes.";
				throw new Exception(message, response.ApiCallDetails.OriginalException);
			}

			return response.Count;
		}

		public async Task<TResult> GetDocumentByIdAsync<TResult>(Index index, string documentId) where TResult : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort,
				_elasticUsername, _elasticPassword);

			// Unlike SearchAsync, this does not exclude mandanten, so a TResult with a Mandanten
			// property also requests that field.
			var sourceFilter = new SourceFilter { Includes = typeof(TResult).GetProperties().Select(p => p.Name.ToLower()).ToArray() };

			var getObjectResponse = await elasticClient.SearchAsync<TResult>(s => s
					.Index(index.ToString().ToLower())
					.Source(new SourceConfig(sourceFilter))
					.Size(10)
					.From(0)
					.Query(q => _queryService.BuildByIdQuery(q, index, documentId, _mandant)))
				.ConfigureAwait(false);

			if (!getObjectResponse.IsSuccess())
			{
				var message = getObjectResponse.ApiCallDetails.OriginalException?.Message ?? "Unbekannter Fehler bei der Suche mit ElasticSearch";
				if (getObjectResponse.ApiCallDetails.OriginalException is UnsupportedProductException) message = "Der ALVEDOR ElasticSearch-Dienst ist zur Zeit nicht erreichbar. Bitte prüfen Sie Ihre Verbindung bzw. den Status des Dienstes.";
				throw new Exception(message, getObjectResponse.ApiCallDetails.OriginalException);
			}

			var anzahlTreffer = getObjectResponse.Hits.Count;
			// Two or more hits for one id are an error. Zero hits make FirstOrDefault return null,
			// so the method returns null for a missing document.
			if (anzahlTreffer > 1) throw new Exception($"Mehr als ein Dokument mit gleicher ID '{documentId}' im Index '{index}' gefunden.");

			var treffer = getObjectResponse.Hits.FirstOrDefault();

			return treffer?.Source;
		}
	}
}
