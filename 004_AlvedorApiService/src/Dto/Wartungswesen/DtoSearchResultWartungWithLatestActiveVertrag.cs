/*
 * A search hit plus its contracts and the id of the latest active one, if any.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Wartungswesen;
public class DtoSearchResultWartungWithLatestActiveVertrag : DtoSearchResultWartungBase
{
    public int? LatestActiveVertragId { get; set; }

    public IEnumerable<DtoVertragBase> Vertraege { get; set; }
}
