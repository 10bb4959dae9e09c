/*
 * Start-up data for activity management: the activity types, the priorities and id-to-text lookup
 * tables.
 */
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Adressen;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Aktivitaetenverwaltung
{
    public class DtoAktivitaetenverwaltungSetup
    {
        public IEnumerable<DtoArt> AktivitaetenArten { get; set; }
        public IEnumerable<DtoPrioritaet> Prioritaeten { get; set; }
        /// <summary>
        /// Get-only and created at construction, so Lookups is never null, but its three tables
        /// stay null until filled.
        /// </summary>
        public DtoAktivitaetenverwaltungLookups Lookups { get; } = new();

    }

    public class DtoAktivitaetenverwaltungLookups
    {
        public IDictionary<int, string> AktivitaetVorgangsart { get; set; }
        public IDictionary<int, string> Zustaendigkeit { get; set; }
        public IDictionary<int, string> AktiveRueckmeldeArt { get; set; }
    }
}
