/*
 * Holds the search setup: lists of filter type names per int key, a description per filter type
 * name, and lookup type names by int.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheSetup
    {
        public IDictionary<int, IEnumerable<string>> FilterTypes { get; set; }
        public IDictionary<string, string> FilterTypeDescriptions { get; set; }
        public IDictionary<int, string> LookupTypes { get; set; }
    }
}
