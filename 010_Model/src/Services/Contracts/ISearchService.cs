using System.Threading.Tasks;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Dto.Suchergebnis;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.ElasticSearch.Library.Services.Contracts
{
    /// <summary>
    /// SearchAsync and CountAsync take the same DtoSearchParameter type, so a count can use exactly
    /// the criteria of a search. TFeld carries the same struct constraint as
    /// IQueryService.BuildSearchQuery.
    /// </summary>
    public interface ISearchService
    {
        /// <summary>
        /// Allgemeine Funktion zum Durchsuchen von Elasticsearch Indizes.
        /// </summary>
        Task<DtoSuchergebnisContainer<TResult>> SearchAsync<TResult, TFeld, TCondition>(DtoSearchParameter<TResult, TFeld, TCondition> searchParameter) where TResult : DtoDocument where TFeld : struct;

        /// <summary>
        /// Liefert die Anzahl von Dokumenten zurück, welchen den Suchkriterien entsprechen.
        /// </summary>
        Task<long> CountAsync<TDocument, TFeld, TCondition>(DtoSearchParameter<TDocument, TFeld, TCondition> searchParameter)
            where TDocument : DtoDocument
            where TFeld : struct;

        /// <summary>
        /// Liefert ein einzelnes Dokument voll ausgefüllt zurück.
        /// </summary>
        Task<TResult> GetDocumentByIdAsync<TResult>(Index index, string documentId) where TResult : DtoDocument;
    }
}
