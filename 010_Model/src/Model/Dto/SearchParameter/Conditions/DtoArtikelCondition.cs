/*
 * Search restrictions for articles: catalogue list and stock-only switch.
 */
using System.Collections.Generic;

namespace Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;

public class DtoArtikelCondition
{
    public IEnumerable<string> Kataloge { get; set; }
    /// <summary>
    /// False by default.
    /// </summary>
    public bool NurLagernde { get; set; } = false;
}
