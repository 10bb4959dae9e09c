/*
 * Search restriction for addresses, made only of generic type/value filters.
 */
using System.Collections.Generic;

namespace Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;

public class DtoAdresseCondition
{
    public IEnumerable<DtoConditionFilter> Filters { get; set; }
}
