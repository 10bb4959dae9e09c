/*
 * Archive search request whose constructor fixes the index to Archiv, with archive fields and
 * archive conditions.
 */
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;
using Alvedor.ElasticSearch.Library.Model.Enums;

namespace Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter
{
    public class DtoSearchParameterArchiv : DtoSearchParameter<DtoArchiv, ArchivFelder, DtoArchivCondition>
    {
        /// <summary>
        /// Only the index is set here.
        /// </summary>
        public DtoSearchParameterArchiv() : base(Index.Archiv)
        {
        }
    }
}
