/*
 * Push outcome with a success flag and failure entries; the entry set has no setter, so it is
 * created once per result.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Push
{
    public class DtoPushResult
    {
        public bool Success { get; set; }
        public IEnumerable<DtoPushFehlermeldung> Fehlermeldungen { get; } = new HashSet<DtoPushFehlermeldung>();
    }
}
