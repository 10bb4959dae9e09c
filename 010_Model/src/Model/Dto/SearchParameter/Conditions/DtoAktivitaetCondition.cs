/*
 * Search restriction for activities by optional status, owner and type/value filters.
 */
using System.Collections.Generic;
using Alvedor.ElasticSearch.Library.Model.Enums;

namespace Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;

public class DtoAktivitaetCondition
{
    /// <summary>
    /// Nullable, so leaving it null places no status restriction.
    /// </summary>
    public AktivitaetConditionStatus? Status { get; set; }
    public string Eigentuemer { get; set; }
    public IEnumerable<DtoConditionFilter> Filters { get; set; }
}
