/*
 * Routes query construction to one of four per-index query builders, chosen by the Index value of
 * each request. The constructor creates all four builders up front from one shared field-mapper
 * factory. Each public method only switches on the index and forwards its arguments unchanged, so
 * the chosen builder fills the passed QueryDescriptor in place and nothing is returned. Index
 * values other than Artikel, Aktivitaeten, Archiv and Adressen raise ArgumentOutOfRangeException.
 */
using Alvedor.ElasticSearch.Library.Factories.Contracts;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;
using Alvedor.ElasticSearch.Library.Services.Contracts;
using System;
using System.Collections.Generic;
using Elastic.Clients.Elasticsearch.Core.Search;
using Elastic.Clients.Elasticsearch.QueryDsl;

namespace Alvedor.ElasticSearch.Library.Services
{
	internal class QueryLocatorService : IQueryService
	{
		private readonly QueryAktivitaetenService _queryAktivitaetenService;
		private readonly QueryAdressenService _queryAdressenService;
		private readonly QueryArchivService _queryArchivService;
		private readonly QueryArtikelService _queryArtikelService;

		/// <summary>
		/// All four builders receive the same factory instance and live as long as this locator, so
		/// every call reuses them instead of creating new ones.
		/// </summary>
		internal QueryLocatorService(IFieldMapperFactory fieldMapperFactory)
		{
			_queryArtikelService = new QueryArtikelService(fieldMapperFactory);
			_queryAktivitaetenService = new QueryAktivitaetenService(fieldMapperFactory);
			_queryArchivService = new QueryArchivService(fieldMapperFactory);
			_queryAdressenService = new QueryAdressenService(fieldMapperFactory);
		}

		/// <summary>
		/// Here the index comes from searchParameter.Index rather than a separate argument. The
		/// descriptor, parameter and mandant are passed on as they are, and the chosen builder
		/// writes the query into queryDescriptor.
		/// </summary>
		public void BuildSearchQuery<TResult, TFeld, TCondition>(QueryDescriptor<TResult> queryDescriptor, DtoSearchParameter<TResult, TFeld, TCondition> searchParameter, string mandant) where TResult : DtoDocument where TFeld : struct
		{
			switch (searchParameter.Index)
			{
				case Index.Artikel:
					_queryArtikelService.BuildSearchQuery(queryDescriptor, searchParameter, mandant);
					break;
				case Index.Aktivitaeten:
					_queryAktivitaetenService.BuildSearchQuery(queryDescriptor, searchParameter, mandant);
					break;
				case Index.Archiv:
					_queryArchivService.BuildSearchQuery(queryDescriptor, searchParameter, mandant);
					break;
				case Index.Adressen:
					_queryAdressenService.BuildSearchQuery(queryDescriptor, searchParameter, mandant);
					break;
				// Reached for any Index value not listed above, for example an integer cast to
				// Index. No query is built in that case.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Unlike BuildSearchQuery, the index is an explicit parameter and is also forwarded to the
		/// builder, so the builder sees the same index it was chosen for.
		/// </summary>
		public void BuildByIdQuery<TDocument>(QueryDescriptor<TDocument> queryDescriptor, Index index, string documentId, string mandant) where TDocument : DtoDocument
		{
			switch (index)
			{
				case Index.Artikel:
					_queryArtikelService.BuildByIdQuery(queryDescriptor, index, documentId, mandant);
					break;
				case Index.Aktivitaeten:
					_queryAktivitaetenService.BuildByIdQuery(queryDescriptor, index, documentId, mandant);
					break;
				case Index.Archiv:
					_queryArchivService.BuildByIdQuery(queryDescriptor, index, documentId, mandant);
					break;
				case Index.Adressen:
					_queryAdressenService.BuildByIdQuery(queryDescriptor, index, documentId, mandant);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Same dispatch as BuildByIdQuery. documentIds is passed through as the same enumerable
		/// and is not enumerated here.
		/// </summary>
		public void BuildByIdsQuery<TDocument>(QueryDescriptor<TDocument> queryDescriptor, Index index,
			IEnumerable<string> documentIds, string mandant) where TDocument : DtoDocument
		{
			switch (index)
			{
				case Index.Artikel:
					_queryArtikelService.BuildByIdsQuery(queryDescriptor, index, documentIds, mandant);
					break;
				case Index.Aktivitaeten:
					_queryAktivitaetenService.BuildByIdsQuery(queryDescriptor, index, documentIds, mandant);
					break;
				case Index.Archiv:
					_queryArchivService.BuildByIdsQuery(queryDescriptor, index, documentIds, mandant);
					break;
				case Index.Adressen:
					_queryAdressenService.BuildByIdsQuery(queryDescriptor, index, documentIds, mandant);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// The condition pair is forwarded as it is; the chosen builder decides how its key and
		/// value become a query.
		/// </summary>
		public void BuildByConditionQuery<TDocument>(QueryDescriptor<TDocument> queryDescriptor, Index index,
			KeyValuePair<string, string> condition, string mandant) where TDocument : DtoDocument
		{
			switch (index)
			{
				case Index.Artikel:
					_queryArtikelService.BuildByConditionQuery(queryDescriptor, index, condition, mandant);
					break;
				case Index.Aktivitaeten:
					_queryAktivitaetenService.BuildByConditionQuery(queryDescriptor, index, condition, mandant);
					break;
				case Index.Archiv:
					_queryArchivService.BuildByConditionQuery(queryDescriptor, index, condition, mandant);
					break;
				case Index.Adressen:
					_queryAdressenService.BuildByConditionQuery(queryDescriptor, index, condition, mandant);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
