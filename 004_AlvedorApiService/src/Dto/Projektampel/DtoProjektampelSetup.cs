/*
 * Collects the Projektampel lookup tables that map int codes to labels for project sorting,
 * address display and activity sorting. Lookups is get-only and created with the setup.
 */
using System.Collections.Generic;
using Alvedor.Api.Service.Enums.Aktivitaeten;

namespace Alvedor.Api.Service.Dto.Projektampel
{
    public class DtoProjektampelLookups
    {
        /// <summary>
        /// Each of the three dictionaries stays null until assigned.
        /// </summary>
        public IDictionary<int, string> SortierungProjekt { get; set; }

        public IDictionary<int, string> AdressAnzeige { get; set; }

        public IDictionary<int, string> SortierungAktivitaet { get; set; }
    }

    public class DtoProjektampelSetup
    {
        public DtoProjektampelLookups Lookups { get; } = new DtoProjektampelLookups();
    }
}
