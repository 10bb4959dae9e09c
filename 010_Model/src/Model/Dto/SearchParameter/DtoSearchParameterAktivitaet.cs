/*
 * Activity search request whose constructor fixes the index to Aktivitaeten, using activity fields
 * and activity conditions.
 */
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;
using Alvedor.ElasticSearch.Library.Model.Enums;

namespace Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter
{
    public class DtoSearchParameterAktivitaet : DtoSearchParameter<DtoAktivitaet, AktivitaetFelder, DtoAktivitaetCondition>
    {
        /// <summary>
        /// Only the index is set; base defaults apply.
        /// </summary>
        public DtoSearchParameterAktivitaet() : base(Index.Aktivitaeten)
        {
        }
    }
}
