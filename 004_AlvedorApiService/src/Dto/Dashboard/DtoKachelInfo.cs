/*
 * Carries the contents of a dashboard tile: an optional activity count plus lists of activities
 * and appointments, all null until set.
 */
using System.Collections.Generic;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.Dashboard
{
    public class DtoKachelInfo
    {
        public int? AnzahlAktivitaeten { get; set; }
        public IEnumerable<DtoDashboardKachelAktivitaet> Aktivitaeten { get; set; }
        public IEnumerable<DtoDashboardKachelKalender> Termine { get; set; }
    }
}
