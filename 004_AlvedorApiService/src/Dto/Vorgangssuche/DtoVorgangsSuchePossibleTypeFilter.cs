/*
 * Lists the filter type names allowed for one lookup type.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSuchePossibleTypeFilter
    {
        public LookupType LookupType { get; set; }

        /// <summary>
        /// Defaults to an empty HashSet, but any sequence can be assigned.
        /// </summary>
        public IEnumerable<string> FilterTypes { get; set; } = new HashSet<string>();
    }
}
