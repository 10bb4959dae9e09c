/*
 * Gathers what the dashboard needs at start: lookups, activity and appointment types, and the
 * saved settings wrapped in a DtoGrunddatenTransfer.
 */
using System.Collections.Generic;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.Dashboard
{
    public class DtoDashboardSetup
    {
        public DtoDashboardLookups Lookups { get; set; }
        public IEnumerable<DtoArtBase> AktivitaetArten { get; set; }
        public IEnumerable<DtoTerminTyp> TerminArten { get; set; }
        public DtoGrunddatenTransfer<DtoDashboardEinstellung> Einstellungen { get; set; }
    }
}
