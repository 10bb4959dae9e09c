using Alvedor.ElasticSearch.Library.Services.Contracts;

namespace Alvedor.Api.Service.Services.Contracts
{
	public interface IElasticSearchServiceFactory
	{
		/// <summary>
		/// There are four separate flags for Adressen, Aktivitaeten, Archiv and Artikel. Check the
		/// relevant one before calling the Create methods below.
		/// </summary>
		public bool IsElasticSearchAdressenAktiv { get; }
		public bool IsElasticSearchAktivitaetenAktiv { get; }
		public bool IsElasticSearchArchivAktiv { get; }

		public bool IsElasticSearchArtikelAktiv { get; }


		/// <summary>
		/// Wirft InvalidOperationException, wenn ElasticSearch nicht aktiviert ist.
		/// Prüfe also gegeben falls Property IsElasticsearchAktiv.
		/// </summary>
		Task<ISearchService> CreateSearchServiceAsync();

		/// <summary>
		/// Wirft InvalidOperationException, wenn ElasticSearch nicht aktiviert ist.
		/// Prüfe also gegeben falls Property IsElasticsearchAktiv.
		/// </summary>
		Task<IIndexService> CreateIndexServiceAsync();

	}
}
