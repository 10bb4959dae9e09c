using Elastic.Clients.Elasticsearch;
using Elastic.Clients.Elasticsearch.Aggregations;
using Elastic.Clients.Elasticsearch.Core.Search;
using Elastic.Clients.Elasticsearch.IndexManagement;
using Elastic.Clients.Elasticsearch.QueryDsl;
using Elastic.Transport;
using Alvedor.ElasticSearch.Library.Extensions;
using Alvedor.ElasticSearch.Library.Factories;
using Alvedor.ElasticSearch.Library.Factories.Contracts;
using Alvedor.ElasticSearch.Library.Helper;
using Alvedor.ElasticSearch.Library.Model;
using Alvedor.ElasticSearch.Library.Model.Dto;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;
using Alvedor.ElasticSearch.Library.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.ElasticSearch.Library.Services
{
	/// <summary>
	///		Stellt Funktionalität zur Verwaltung von Elastic Indizes und Aliasen bereit.
	/// </summary>
	public class IndexService : IIndexService
	{
		// Das Timestamp-Feld in den Elastic Dokumenten welches den Zeitpunkt des Indizierens speichert.
		private const string TimestampField = "@timestamp";

		// Das Standard-Mandantenfeld in den Elastic Dokumenten welches die Mandanten enthält, und angibt mit welchen Mandanten das Dokument verknüpft ist.
		private const string StandardMandant = "DEFAULT";

		// Das Mandantenfeld in den Elastic Dokumenten welches die Mandanten enthält.
		private const string MandantenFeld = "mandanten";

		// Dieser wert wird im Falle eines Fehlers bei Rückgabewerten als Fehlerfall gesetzt.
		private const int ErrorResponse = -1;

		/// <summary>
		/// Only the connection data is kept. Every method builds its own client through the factory
		/// from these values.
		/// </summary>
		private readonly IQueryService _queryService;
		private readonly IElasticClientFactory _elasticClientFactory;
		private readonly string _apiHostname;
		private readonly string _apiPort;
		private readonly string _elasticUsername;
		private readonly string _elasticPassword;
		private readonly string _mandant;

		/// <summary>
		///		Erstellt eine neue Instanz der <see cref="IndexService"/>.
		/// </summary>
		/// <param name="apiHostname">Die Hostadresse des Elastic-Rest-Services.</param>
		/// <param name="apiPort">Der Port des Elastic-Rest-Services.</param>
		/// <param name="elasticUsername">Der Benutzername für die Authentifizierung bei Elastic.</param>
		/// <param name="elasticPassword">Das Passwort für die Authentifizierung bei Elastic.</param>
		/// <param name="mandant">Der Mandant für den der Index verwendet werden soll.</param>
		public IndexService(string apiHostname, string apiPort = "", string elasticUsername = "", string elasticPassword = "", string mandant = "")
		{
			_apiHostname = apiHostname;
			_apiPort = apiPort;
			_elasticUsername = elasticUsername;
			_elasticPassword = elasticPassword;
			_mandant = mandant;
			_elasticClientFactory = new ElasticClientFactory();
			_queryService = new QueryLocatorService(new FieldMapperFactory());
		}

		/// <summary>
		///		Prüft ob der angegebene Index gerade indexiert wird (also Elastic Process aktiv ist).
		/// </summary>
		/// <remarks>
		///		Direkt Prüfung am Elastic Index, banchmark: ~20-25ms.
		/// </remarks>
		/// <param name="index">Index der geprüft werden soll.</param>
		/// <typeparam name="TDocument">Der Typ des Dokuments nach dem in den Elastic Dokumenten gesucht werden soll.</typeparam>
		/// <returns>true wenn der Index aktiv indexiert wird, sonst false.</returns>
		[Obsolete("Deprecated. Use IsCurrentlyReindexingAsync instead.")]
		public async Task<bool> IsIndexingAsync<TDocument>(Index index) where TDocument : DtoDocument
		{
			// True if at least one document got an @timestamp within the last ten minutes.
			// IndexDocumentAsync sets that field to the current time.
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			// Die Suchabfrage nach dem Element mit dem neuesten Zeitstempel.
			var response = await elasticClient.SearchAsync<TDocument>(s => s
				.Index(index.ToString().ToLower()) // Index
				.Size(1) // Es soll nur ein Element abgefragt werden.
				.Query(q => q.Range(r => r.DateRange(d =>
					d.Field(TimestampField) // Das Timestamp Feld
						.Lte(DateMath.Now) // Die Abfrageperiode endet jetzt.
						.Gte(DateMath.FromString("now-10m")))
				)).Sort(o => o.Field(f => f.Timestamp, f => f.Order(SortOrder.Desc)))
			).ConfigureAwait(false);
			// A failed search throws rather than returning false, so an error is never read as
			// "not indexing".
			return response.IsSuccess() ? response.Hits.Count == 1 : throw new Exception(response.ApiCallDetails.OriginalException?.Message, response.ApiCallDetails.OriginalException);
		}

		/// <summary>
		///		Prüft ob der aktuell gültige Such-Index für einen Alias bereits den aktuell gültigen Index übertrifft.
		/// </summary>
		/// <typeparam name="TDocument">Der Typ der Dokumente.</typeparam>
		/// <param name="aliasName">Der Alias der geprüft werden soll.</param>
		/// <returns>True wenn der Index äquivalent oder neuer ist als der aktuelle Such-Index.</returns>
		public async Task<bool> IsPendingReindexCompleteAsync<TDocument>(Index aliasName) where TDocument : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			// Elasticsearch index names must be lowercase, so the enum name is lowercased before
			// it is used as an alias or pattern.
			var indexString = aliasName.ToString().ToLower();
			var latestIndexName = await elasticClient.GetLatestIndexByPatternAsync($"{indexString}_*")
				.ConfigureAwait(false);
			var currentIndexName = await elasticClient.GetIndexNameForAliasAsync(aliasName)
				.ConfigureAwait(false);
			// When the newest index is already the alias target, there is no pending index, and
			// the result is false.
			if (string.Equals(latestIndexName, currentIndexName, StringComparison.CurrentCultureIgnoreCase))
			{
				return false;
			}

			// Wenn die Anzahl der Docs im neuen Index größer oder gleich der im alten Index ist, dann ist der neue Index valide.
			var countLatestIndex = await CountAsync<TDocument>(latestIndexName).ConfigureAwait(false);
			var countCurrentIndex = await CountAsync<TDocument>(currentIndexName).ConfigureAwait(false);
			return countLatestIndex >= countCurrentIndex;
		}

		/// <summary>
		/// Once the two names differ, this is the exact negation of IsPendingReindexCompleteAsync.
		/// A newer index with fewer documents than the alias target counts as still being filled.
		/// </summary>
		public async Task<bool> IsCurrentlyReindexingAsync<TDocument>(Index aliasName)
			where TDocument : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			var indexString = aliasName.ToString().ToLower();
			var latestIndexName = await elasticClient.GetLatestIndexByPatternAsync($"{indexString}_*")
				.ConfigureAwait(false);
			var currentIndexName = await elasticClient.GetIndexNameForAliasAsync(aliasName)
				.ConfigureAwait(false);
			if (string.Equals(latestIndexName, currentIndexName, StringComparison.CurrentCultureIgnoreCase))
			{
				return false;
			}

			// Wenn die Anzahl der Docs im neuesten Index kleiner ist als im Alias zeigenden Index, dann ist gerade ein Reindex.
			var countLatestIndex = await CountAsync<TDocument>(latestIndexName).ConfigureAwait(false);
			var countCurrentIndex = await CountAsync<TDocument>(currentIndexName).ConfigureAwait(false);
			return countLatestIndex < countCurrentIndex;
		}

		/// <summary>
		///	Prüft die Anzahl der Dokumente im Index.
		/// </summary>
		/// <typeparam name="TDocument">Der Typ des Dokuments nach dem in den Elastic Dokumenten gesucht werden soll.</typeparam>
		/// <returns>Die Anzahl der Dokumente, im Fehlerfall -1.</returns>
		public async Task<long> CountAsync<TDocument>(Index index) where TDocument : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			var response = await elasticClient.CountAsync<TDocument>(
				c => c.Indices(index.ToString().ToLower())).ConfigureAwait(false);
			// A failed count returns -1 instead of throwing, so callers must check for negative
			// values.
			return response.IsSuccess() ? response.Count : ErrorResponse;
		}

		/// <summary>
		///	Prüft die Anzahl der Dokumente im Index.
		/// </summary>
		/// <typeparam name="TDocument">Der Typ des Dokuments nach dem in den Elastic Dokumenten gesucht werden soll.</typeparam>
		/// <returns>Die Anzahl der Dokumente, im Fehlerfall -1.</returns>
		public async Task<long> CountAsync<TDocument>(string indexName) where TDocument : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			var response = await elasticClient.CountAsync<TDocument>(
				c => c.Indices(indexName.ToLower())).ConfigureAwait(false);
			return response.IsSuccess() ? response.Count : ErrorResponse;
		}

		/// <summary>
		/// Prüft ob der ungenutzte Index schon älter ist als ein angegebenes Zeitspanne. 
		/// </summary>
		/// <typeparam name="TDocument">Der DtoDocument-Typ der Elastic-Index-Dokumente.</typeparam>
		/// <param name="aliasName">Der Name des Indizes.</param>
		/// <param name="olderThan">Die Zeitspanne die vergleichend geprüft werden soll.</param>
		/// <param name="minDocumentCount">Die Mindestanzahl an Dokumenten im ungenutzten Index.</param>
		/// <returns>True wenn der ungenutzte Index älter ist als die Zeitspanne, andernfalls false.</returns>
		public async Task<bool> IsNonSearchIndexOlderThanAsync<TDocument>(Index aliasName, TimeSpan olderThan, long minDocumentCount = 1) where TDocument : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			var indexString = aliasName.ToString().ToLower();
			var latestIndexName = await elasticClient.GetLatestIndexByPatternAsync($"{indexString}_*")
				.ConfigureAwait(false);
			var currentIndexName = await elasticClient.GetIndexNameForAliasAsync(aliasName)
				.ConfigureAwait(false);
			// With no index newer than the alias target, there is no unused index to age-check.
			if (string.Equals(latestIndexName, currentIndexName, StringComparison.CurrentCultureIgnoreCase))
			{
				return false;
			}

			// With the default minDocumentCount of 1, a failed count (-1) can never pass the check
			// further down.
			var countLatestIndex = await CountAsync<TDocument>(latestIndexName).ConfigureAwait(false);

			var settings = await elasticClient.Indices.GetSettingsAsync(s => s.Indices(latestIndexName)).ConfigureAwait(false);
			if (!settings.IsSuccess())
			{
				return false;
			}

			// The settings are keyed by the concrete index name. If the key is missing,
			// indexSettings stays null and the null check below returns false.
			settings.Settings.TryGetValue(latestIndexName, out var indexSettings);
			if (indexSettings?.Settings?.Index?.CreationDate == null)
			{
				return false;
			}

			try
			{
				// Both sides use local time. Example: olderThan 2h, created 09:00, now 12:00;
				// 09:00 < 10:00 gives true.
				var creationDate = indexSettings.Settings.Index.CreationDate.Value.LocalDateTime;
				return (countLatestIndex >= minDocumentCount) && (creationDate < DateTime.Now - olderThan);
			}
			catch (Exception)
			{
				// Any error while reading or converting the creation date is reported as "not
				// older".
				return false;
			}
		}

		/// <summary>
		/// Gibt die Anzahl der Dokumente mit fehlendem Mandanten zurück, also Dokumenten die nicht dem Mandanten dieses <see cref="IndexService"/> zugeordnet sind.
		/// </summary>
		/// <typeparam name="TDocument">>Der Typ der Dokumente.</typeparam>
		/// <param name="aliasName">Das Objekt mit den Infos zu Indexnamen und den Alias.</param>
		/// <returns>Anzahl an Dokumenten ohne Mandanten.</returns>
		public async Task<long> CountInvalidDocumentsAsync<TDocument>(Index aliasName) where TDocument : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			// This counts documents without any mandanten field, whatever tenant this service is
			// set to. TrackTotalHits(true) is needed because Elasticsearch otherwise caps the
			// reported total at 10,000. Size 0 skips loading any hits.
			var response = await elasticClient.SearchAsync<TDocument>(s => s
				.Index(aliasName.ToString().ToLower()) // Index
				.TrackTotalHits(new TrackHits(true))
				.Size(0) // Es sollen nur die Trefferanzahl ermittelt werden.
				.Query(q => q
					.Bool(b => b
						.MustNot(m => m
							.Exists(e => e
								.Field(MandantenFeld))
						)
					)
				)
			).ConfigureAwait(false);
			return response.IsSuccess() ? response.Total : throw new Exception(response.ApiCallDetails.OriginalException?.Message, response.ApiCallDetails.OriginalException);
		}

		/// <summary>
		///		Setzt eine Elastic Index Template im Cluster, aktiv.
		/// </summary>
		/// <param name="index">Der Index für den das Templat aktualisiert werden soll.</param>
		/// <param name="templateJson">Der String des Templates.</param>
		/// <returns>Asynchroner <see cref="Task"/></returns>
		public async Task PutTemplateV2Async(Index index, string templateJson)
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			// The template JSON is sent unchanged to PUT /_index_template/<name>, where the name
			// is the lowercased index enum.
			var response = await elasticClient.Transport.PutAsync<StringResponse>($"/_index_template/{index.ToString().ToLower()}",
			PostData.String(templateJson)).ConfigureAwait(false);
			if (!response.ApiCallDetails.HasSuccessfulStatusCode)
			{
				// Fehlerfall
				throw new Exception(response.ApiCallDetails.OriginalException?.Message, response.ApiCallDetails.OriginalException);
			}
		}

		/// <summary>
		///		Ruft die Versionsnummer des Templates ab.
		/// </summary>
		/// <param name="index">Der Index dessen Template abgefragt werden soll.</param>
		/// <returns>Die Versionsnummer des Templates oder null.</returns>
		public async Task<long?> GetTemplateV2VersionAsync(Index index)
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			var response = await elasticClient.Indices.GetIndexTemplateAsync(t => t.Name(index.ToString().ToLower()))
				.ConfigureAwait(false);
			if (!response.IsSuccess())
			{
				throw new Exception(response.ApiCallDetails.OriginalException?.Message, response.ApiCallDetails.OriginalException);
			}

			// Versionsnummer zurückgeben
			return response.IndexTemplates?.FirstOrDefault()?.IndexTemplate?.Version;
		}

		/// <summary>
		///		Indiziert ein Documentation unter Angabe des Aliases des neuesten Index.
		/// </summary>
		/// <typeparam name="TDocument">Der Typ, der Documentation, wird für das Serialisieren verwendet in der JSON-Format gebracht werden soll.</typeparam>
		/// <param name="document">Das zu indizierende Document.</param>
		/// <param name="id">ID unter der das Dokument indiziert werden soll.</param>
		/// <param name="editDate">Bearbeitungsdatum des Dokuments.</param>
		/// <param name="alvedorDbConnectionString">der Datenbank-Connection-String, um die DB-ID beim Index zu speichern</param>
		/// <returns>Asynchroner <see cref="Task"/></returns>
		public async Task IndexDocumentAsync<TDocument>(TDocument document, string id,
			DateTime editDate, string alvedorDbConnectionString) where TDocument : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			var indexOrAlias = document.Index.ToString().ToLower();
			// Any tenant list on the document is replaced by exactly one entry. An empty tenant
			// falls back to DEFAULT.
			document.Mandanten = new List<string> { string.IsNullOrEmpty(_mandant) ? StandardMandant : _mandant };
			document.Editdate = editDate;
			document.Timestamp = DateTime.Now;
			document.Typ = SqlHelper.GetCleanDbString(alvedorDbConnectionString);
			// The ID is prefixed with the cleaned database string, so equal IDs from different
			// databases do not overwrite each other. Example: Typ "db1" and id "42" give "db1_42".
			var idCombined = $"{document.Typ}_{id}";
			var response = await elasticClient.IndexAsync(document,
				d => d.Index(indexOrAlias).Id(idCombined)).ConfigureAwait(false);
			// NoOp, Created and Updated all count as success. Any other result throws.
			if ((response == null) || !response.IsValidResponse || (response.Result != Result.NoOp && response.Result != Result.Created && response.Result != Result.Updated))
			{
				// Fehlerfall
				throw new Exception("Fehler bei der Indexierung", response.ApiCallDetails.OriginalException);
			}

			// The refresh makes the document searchable right away, and its timeout is 5 seconds.
			// Its response is not evaluated, so a failed refresh does not raise.
			await elasticClient.Indices.RefreshAsync(s => s
				.Indices(indexOrAlias)
				.RequestConfiguration(r => r.RequestTimeout(TimeSpan.FromSeconds(5)))).ConfigureAwait(false);
		}

		/// <summary>
		///		Aktualisiert ein Feld in einem Dokument.
		/// </summary>
		/// <typeparam name="TDocument">Der Dokuemntentyp.</typeparam>
		/// <param name="index">Der Index oder Alias.</param>
		/// <param name="documentId">Die Document-ID.</param>
		/// <param name="fieldName">Der Feldname.</param>
		/// <param name="value">Der neue Wert.</param>
		/// <returns>Asynchroner <see cref="Task"/>.</returns>
		public async Task UpdateDocumentFieldByIdAsync<TDocument>(Index index, string documentId, string fieldName, object? value) where TDocument : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			// Update-by-query is used so the query service can restrict the match to the ID and
			// this service's tenant. fieldName is lowercased and placed into the Painless source
			// as is. The value is rendered by TypeHelper. Refresh makes the change visible to the
			// next search.
			var response = await elasticClient.UpdateByQueryAsync<TDocument>(index.ToString().ToLower(), u => u
				.Query(q =>
					_queryService.BuildByIdQuery<TDocument>(q, index, documentId, _mandant))
				.Script(s => s
					.Lang(ScriptLanguage.Painless) // Scriptsprache
					.Source($"ctx._source.{fieldName.ToLower()} = {TypeHelper.GetScriptStringForType(value)}")) // Quell-Teil des Scripts.
				.Refresh() // Automatischer Refresh im indexierten Dokument.
			)
				.ConfigureAwait(false);
			if (!response.IsSuccess())
			{
				// Fehlerfall
				throw new Exception($"Fehler beim Update: {response.ApiCallDetails.OriginalException?.Message}", response.ApiCallDetails.OriginalException);
			}
		}

		/// <summary>
		///		Aktualisiert ein Feld in einem Dokument.
		/// </summary>
		/// <typeparam name="TDocument">Der Dokuemntentyp.</typeparam>
		/// <param name="index">Der Index oder Alias.</param>
		/// <param name="documentIds">Die Document-IDs.</param>
		/// <param name="fieldName">Der Feldname.</param>
		/// <param name="value">Der neue Wert.</param>
		/// <returns>Asynchroner <see cref="Task"/>.</returns>
		public async Task UpdateDocumentFieldByIdsAsync<TDocument>(Index index, IEnumerable<string> documentIds, string fieldName, object? value) where TDocument : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			// Same as the single-ID variant, but all IDs are updated in one request with one
			// tenant filter.
			var response = await elasticClient.UpdateByQueryAsync<TDocument>(index.ToString().ToLower(), u => u
					.Query(q =>
						_queryService.BuildByIdsQuery<TDocument>(q, index, documentIds, _mandant))
					.Script(s => s
						.Lang(ScriptLanguage.Painless) // Scriptsprache.
						.Source($"ctx._source.{fieldName.ToLower()} = {TypeHelper.GetScriptStringForType(value)}")) // Quell-Teil des Scripts.
					.Refresh() // Automatischer Refresh im indexierten Dokument.
			)
				.ConfigureAwait(false);
			if (!response.IsSuccess())
			{
				// Fehlerfall
				throw new Exception($"Fehler beim Update: {response.ApiCallDetails.OriginalException?.Message}", response.ApiCallDetails.OriginalException);
			}
		}

		/// <summary>
		///		Aktualisiert ein Dokument im Index durch Entfernen eines Wertes in einem Array um ein Bestehendes Dokument zu einem Typ zu matchen.
		/// </summary>
		/// <typeparam name="TDocument">Der Typ des Dokuments.</typeparam>
		/// <param name="index">Der Index.</param>
		/// <param name="fieldName">Der zu aktualisiernde Feldname.</param>
		/// <param name="value">Der Wert der zu Entfernen ist.</param>
		/// <returns>Die Anzahl der aktualisierten Dokumente.</returns>
		public async Task<long> UpdateDocumentsRemoveValueFromArrayFieldAsync<TDocument>(Index index, string fieldName, object? value) where TDocument : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			// Prüfbedingungen.
			if (value == null)
			{
				// The null check comes after client creation but before any request, so a null
				// value never reaches Elasticsearch.
				throw new ArgumentNullException("value", "Der Parameter value darf nicht NULL sein");
			}

			// The query matches documents whose field holds the value. The script then removes
			// every occurrence of it from the array, and its null guard skips documents without
			// that field.
			var condition = new KeyValuePair<string, string>(fieldName, value.ToString()!);
			var response = await elasticClient.UpdateByQueryAsync<TDocument>(index.ToString().ToLower(), u => u
					.Query(q =>
						_queryService.BuildByConditionQuery<TDocument>(q, index, condition, _mandant))
					.Script(s => s
						.Lang(ScriptLanguage.Painless) // Scriptsprache.
						.Source($"if (ctx._source.{fieldName.ToLower()} != null) " +
						        $"{{ ctx._source.{fieldName.ToLower()}.removeAll([{TypeHelper.GetScriptStringForType(value)}]); }}")) // Quell-Teil des Scripts.
					.Refresh() // Automatischer Refresh im indexierten Dokument.
			)
				.ConfigureAwait(false);
			if (!response.IsSuccess())
			{
				// Fehlerfall
				throw new Exception($"Fehler beim Update: {response.ApiCallDetails.OriginalException?.Message}", response.ApiCallDetails.OriginalException);
			}

			// Updated is null if the response carries no count, so 0 is returned then.
			return response.Updated ?? 0L;
		}

		/// <summary>
		///		Löscht ein Dokument im Index unter Angabe des Aliases.
		/// </summary>
		/// <typeparam name="TDocument">Der Dokumententyp.</typeparam>
		/// <param name="index">Der Index.</param>
		/// <param name="documentId">Die ID des Dokuments welches gelöscht werden soll.</param>
		/// <returns>Asynchroner <see cref="Task"/></returns>
		public async Task DeleteDocumentByIdAsync<TDocument>(Index index, string documentId) where TDocument : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			// Delete-by-query instead of delete-by-id lets the tenant filter from the query
			// service apply. Refresh makes the deletion visible at once.
			var response = await elasticClient.DeleteByQueryAsync<TDocument>(index.ToString().ToLower(), d =>
				d.Query(q =>
					_queryService.BuildByIdQuery<TDocument>(q, index, documentId, _mandant))
				.Refresh() // Automatischer Refresh des Indexes.
			)
				.ConfigureAwait(false);
			if (!response.IsSuccess())
			{
				// Fehlerfall
				throw new Exception($"Fehler beim Löschen: {response.ApiCallDetails.OriginalException?.Message}", response.ApiCallDetails.OriginalException);
			}
		}

		/// <summary>
		///		Löscht ein Documenation im Index unter Angabe des Aliases.
		/// </summary>
		/// <typeparam name="TDocument">Der Dokumententyp.</typeparam>
		/// <param name="index">Der Index.</param>
		/// <param name="condition">Die Bedingung nach der gelöscht werden soll.</param>
		/// <returns>Die Anzahl der gelöschten Dokumente.</returns>
		public async Task<long> DeleteDocumentsByConditionAsync<TDocument>(Index index, KeyValuePair<string, string> condition) where TDocument : DtoDocument
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			var response = await elasticClient.DeleteByQueryAsync<TDocument>(index.ToString().ToLower(), d =>
				d.Query(q =>
					_queryService.BuildByConditionQuery<TDocument>(q, index, condition, _mandant))
				.Refresh() // Automatischer Refresh des Indexes.
			)
				.ConfigureAwait(false);
			if (!response.IsSuccess())
			{
				// Fehlerfall
				throw new Exception($"Fehler beim Löschen: {response.ApiCallDetails.OriginalException?.Message}", response.ApiCallDetails.OriginalException);
			}

			// Deleted is null if the response carries no count, so 0 is returned then.
			return response.Deleted ?? 0L;
		}

		/// <summary>
		///		Erstellt einen Index für den angegebenen Alias.
		/// </summary>
		/// <param name="index">Der Index für den ein neuer Index erstellt werden soll.</param>
		/// <returns>Name des erstellen Index.</returns>
		public async Task<string> CreateIndexAsync(Index index)
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			var indexString = index.ToString().ToLower();
			var latestIndexName = await elasticClient.GetLatestIndexByPatternAsync($"{indexString}_*")
				.ConfigureAwait(false);
			// With no versioned index present yet, the bare lowercased name is passed to
			// IncrementIndex. Otherwise the newest existing index is passed.
			var incrementedIndexName = IndexHelper.IncrementIndex(string.IsNullOrEmpty(latestIndexName)
				? indexString
				: latestIndexName);
			// The index is created with an empty body, so any matching index template supplies its
			// settings and mappings.
			var response = await elasticClient.Transport.PutAsync<StringResponse>($"/{incrementedIndexName}",
				PostData.Empty).ConfigureAwait(false);
			if (!response.ApiCallDetails.HasSuccessfulStatusCode)
			{
				// Fehlerfall
				throw new Exception($"Fehler beim Erstellen des Indexes: {indexString}",
					response.ApiCallDetails.OriginalException);
			}

			return incrementedIndexName;
		}

		/// <summary>
		///		Erstellt einen Alias oder setzt ihn neu in einem Aliasnamen.
		/// </summary>
		/// <param name="aliasName">Der Name des Aliases.</param>
		/// <returns>Der Name des Indexes, auf den der Alias zeigt.</returns>
		public async Task<string> CreateOrUpdateAliasAsync(Index aliasName)
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			var aliasString = aliasName.ToString().ToLower();

			// Prüfung ob der Alias schon exisitert.
			var aliasExistsResponse = await elasticClient.Indices.ExistsAliasAsync(Names.Parse(aliasString)).ConfigureAwait(false);
			// Only the validity of the answer is checked here. Exists is evaluated below to decide
			// whether a remove action is needed.
			if (!aliasExistsResponse.IsValidResponse)
			{
				// Fehlerfall
				throw new Exception($"Fehler bei der Abfrage des Aliases: {aliasString}",
					aliasExistsResponse.ApiCallDetails.OriginalException);
			}

			var latestIndexName = await elasticClient.GetLatestIndexByPatternAsync($"{aliasString}_*")
				.ConfigureAwait(false);
			// Without any index matching the pattern, there is nothing to point the alias at, so
			// this throws.
			if (string.IsNullOrEmpty(latestIndexName))
			{
				throw new Exception($"Es existiert kein möglicher Index für den Alias: {aliasString}");
			}

			var currentIndexName = await elasticClient.GetIndexNameForAliasAsync(aliasName)
				.ConfigureAwait(false);
			// The alias already points to the newest index, so no request is sent.
			if (string.Equals(latestIndexName, currentIndexName, StringComparison.CurrentCultureIgnoreCase))
			{
				return latestIndexName;
			}

			// => Alias neu setzen, da der aktuellste Index aktualisiert ist.
			// Ggf. alten Alias löschen falls vorhanden.
			var aliasActions = new List<IndexUpdateAliasesAction>();
			if (aliasExistsResponse.Exists)
			{
				aliasActions.Add(new IndexUpdateAliasesAction { Remove = new RemoveAction { Index = currentIndexName, Alias = aliasString } });
			}

			// Alias auf aktuellen Index setzen (in einer gemeinsamen Anfrage mit dem Löschen).
			aliasActions.Add(new IndexUpdateAliasesAction { Add = new AddAction { Index = latestIndexName, Alias = aliasString } });
			// Remove and add travel in a single _aliases request, which Elasticsearch applies
			// atomically. Searches never see the alias missing or spread over both indices.
			var updateAliasResponse = await elasticClient.Indices.UpdateAliasesAsync(new UpdateAliasesRequest { Actions = aliasActions }).ConfigureAwait(false);
			if (!updateAliasResponse.IsValidResponse)
			{
				// Fehlerfall
				throw new Exception($"Fehler beim Setzen des Aliases: {aliasString}",
					updateAliasResponse.ApiCallDetails.OriginalException);
			}

			return latestIndexName;
		}

		/// <summary>
		///		Löscht obsolete Indizes für einen Alias.
		/// </summary>
		/// <param name="aliasName">Der Name des Aliases.</param>
		/// <param name="retainCount">Die minimale Anzahl von letzten Indizes die nicht gelöscht werden sollen.</param>
		/// <returns>Asynchroner <see cref="Task"/>.</returns>
		public async Task DeleteObsoleteIndicesAsync(Index aliasName, int retainCount = 2)
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			var currentIndexName = await elasticClient.GetIndexNameForAliasAsync(aliasName)
				.ConfigureAwait(false);
			var aliasString = aliasName.ToString().ToLower();
			// Which indices count as obsolete, and how retainCount is honoured, is left to the
			// extension method.
			var obsoleteIndices = await elasticClient.GetObsoleteIndicesByPatternAsync($"{aliasString}_*", retainCount)
				.ConfigureAwait(false);
			foreach (var index in obsoleteIndices)
			{
				// The alias target is skipped even if it appears in the obsolete list.
				if (string.Equals(index, currentIndexName, StringComparison.CurrentCultureIgnoreCase))
				{
					// Den aktuellen Index niemals löschen.
					continue;
				}

				// The delete response is not checked, so a failed delete neither throws nor stops
				// the loop.
				await elasticClient.Indices.DeleteAsync(index).ConfigureAwait(false);
			}
		}

		/// <summary>
		///		Setzt das Refresh-Intervall für einen Alias.
		/// </summary>
		/// <param name="aliasName">Der Alias.</param>
		/// <param name="refreshIntervall">Das Intervall im Elastic-Time-Span-Format.</param>
		/// <returns>Asynchroner <see cref="Task"/>.</returns>
		public async Task SetRefreshIntervallAsync(Index aliasName, string refreshIntervall)
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			var aliasString = aliasName.ToString().ToLower();
			// The settings are read only to make sure the alias resolves to at least one index.
			// Their values are not used.
			var settingsResponse = await elasticClient.Indices.GetSettingsAsync(s => s.Indices(aliasString))
				.ConfigureAwait(false);
			if (!settingsResponse.IsSuccess())
			{
				// Fehlerfall
				throw new Exception("Fehler beim Setzen des Refresh-Intervalls. Aktuelle Einstellungen konnten nicht ermittelt werden:");
			}

			var indexState = settingsResponse.Settings.Values.FirstOrDefault();
			if (indexState?.Settings == null)
			{
				// Fehlerfall
				throw new Exception("Fehler beim Setzen des Refresh-Intervalls. Aktuelle Einstellungen konnten nicht ermittelt werden:");
			}

			// Setzen und Aktualisieren.
			var response = await elasticClient.Indices.PutSettingsAsync(aliasString, i => i
				.Settings(s => s.RefreshInterval(refreshIntervall))).ConfigureAwait(false);
			if (!response.IsSuccess())
			{
				// Fehlerfall
				throw new Exception("Fehler beim Setzen des Refresh-Intervalls: "
				                    + $"{response.ApiCallDetails.OriginalException?.Message}", response.ApiCallDetails.OriginalException);
			}
		}

		/// <summary>
		///		Ruft die Indizes des Aliases mit Zusatzdetails ab.
		/// </summary>
		/// <param name="aliasName">Der Index für den Indizes abgerufen werden sollen.</param>
		/// <returns>Die Indizesliste.</returns>
		public async Task<IEnumerable<DtoIndex>> GetIndicesAsync(Index aliasName)
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			var currentAliasTarget = await elasticClient.GetIndexNameForAliasAsync(aliasName)
				.ConfigureAwait(false);
			var aliasString = aliasName.ToString().ToLower();
			// The current alias target is passed along with the pattern to the stats extension.
			var indices = await elasticClient.GetIndexStatsByPatternAsync($"{aliasString}_*", currentAliasTarget)
				.ConfigureAwait(false);
			return indices;
		}

		/// <summary>
		///		Löscht den angegebenen Index.
		/// </summary>
		/// <param name="indexName">Der Name des Indexes.</param>
		/// <returns>Asynchroner <see cref="Task"/>.</returns>
		public async Task DeleteIndexAsync(string indexName)
		{
			var elasticClient = _elasticClientFactory.CreateElasticClient(_apiHostname, _apiPort, _elasticUsername, _elasticPassword);
			// Unlike the other methods, indexName is used as given and is not lowercased.
			var response = await elasticClient.Indices.DeleteAsync(indexName).ConfigureAwait(false);
			if (!response.IsSuccess())
			{
				// Fehlerfall
				throw new Exception("Fehler beim Loeschen des Indexes: "
				                    + $"{response.ApiCallDetails.OriginalException?.Message}", response.ApiCallDetails.OriginalException);
			}
		}
	}
}
