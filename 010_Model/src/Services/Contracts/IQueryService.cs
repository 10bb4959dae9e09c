using System.Collections.Generic;
using Elastic.Clients.Elasticsearch.QueryDsl;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.ElasticSearch.Library.Services.Contracts
{
    /// <summary>
    /// Each builder writes into the QueryDescriptor it is given instead of returning a new one, so
    /// callers can place the query inside their own request. Every builder also takes mandant.
    /// TFeld must be a struct, which admits enums such as ArtikelFelder.
    /// </summary>
    internal interface IQueryService
    {
        /// <summary>
        /// Baut Query basierend auf Abfrageparametern.
        /// </summary>
        void BuildSearchQuery<TResult, TFeld, TCondition>(QueryDescriptor<TResult> queryDescriptor, DtoSearchParameter<TResult, TFeld, TCondition> searchParameter, string mandant)
            where TResult : DtoDocument
            where TFeld : struct;

        /// <summary>
        /// Baut ein match_phrase Query auf ein bestimmtes Feld mit einem bestimmten Index.
        /// </summary>
        void BuildByIdQuery<TDocument>(QueryDescriptor<TDocument> queryDescriptor, Index index, string documentId, string mandant) where TDocument : DtoDocument;

        /// <summary>
        /// Baut ein terms match Query, das Dokumente auf Basis eines ODER-verknüpften Objektarrays der übergebenen IDs matcht.
        /// </summary>
        void BuildByIdsQuery<TDocument>(QueryDescriptor<TDocument> queryDescriptor, Index index, IEnumerable<string> documentIds, string mandant) where TDocument : DtoDocument;

        /// <summary>
        /// Baut ein match_phrase Query auf ein bestimmtes Feld mit einem bestimmten Index.
        /// </summary>
        void BuildByConditionQuery<TDocument>(QueryDescriptor<TDocument> queryDescriptor, Index index, KeyValuePair<string, string> condition, string mandant) where TDocument : DtoDocument;
    }
}
