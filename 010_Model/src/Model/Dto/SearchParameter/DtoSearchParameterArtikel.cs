/*
 * Article search request whose constructor fixes the index to Artikel, with article fields and
 * article conditions.
 */
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;
using Alvedor.ElasticSearch.Library.Model.Enums;

namespace Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter
{
    public class DtoSearchParameterArtikel : DtoSearchParameter<DtoArtikel, ArtikelFelder, DtoArtikelCondition>
    {
        /// <summary>
        /// Only the index is set; other defaults come from the base.
        /// </summary>
        public DtoSearchParameterArtikel() : base(Index.Artikel)
        {
        }
    }
}
