/*
 * One day's target, actual and productive hours, together with its time bookings.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Zeiterfassung
{
    public class DtoTag
    {
        public decimal SollStunden { get; set; }

        public decimal IstStunden { get; set; }

        public decimal ProduktivStunden { get; set; }

        public IEnumerable<DtoZeitbuchung> Zeitbuchungen { get; set; } // de_stundenerfassung
    }
}
