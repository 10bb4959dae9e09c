/*
 * Maps each calendar display code to its display text.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Dashboard
{
    public class DtoDashboardLookups
    {
        public IDictionary<int, string> KalenderAnzeige { get; set; }
    }
}
