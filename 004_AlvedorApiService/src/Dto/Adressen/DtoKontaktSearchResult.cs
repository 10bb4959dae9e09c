/*
 * Pairs an address with its contacts, and Kontakte starts as an empty array rather than null.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Adressen
{
    public class DtoKontaktSearchResult
    {
        public DtoAdresse Adresse { get; set; }

        public IEnumerable<DtoKontaktBase> Kontakte { get; set; } = System.Array.Empty<DtoKontaktBase>();
    }
}
