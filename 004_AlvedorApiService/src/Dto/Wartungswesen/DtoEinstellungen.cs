/*
 * Bundles the maintenance settings: four sets of user-field settings (general, devices,
 * appointments, contracts), info-limit settings and start priorities.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using System.Collections.Generic;

    public class DtoEinstellungen
    {
        /// <summary>
        /// Fills every collection with an empty HashSet, so readers see empty sets instead of null.
        /// </summary>
        public DtoEinstellungen()
        {
            // DtoBenutzerfeldEinstellung does not override equality, so the set compares by
            // reference. Two equal-valued entries are both kept.
            this.BenutzerfeldEinstellungen = new HashSet<DtoBenutzerfeldEinstellung>();
            this.BenutzerfeldEinstellungenGeraete = new HashSet<DtoBenutzerfeldEinstellung>();
            this.BenutzerfeldEinstellungenTermine = new HashSet<DtoBenutzerfeldEinstellung>();
            this.BenutzerfeldEinstellungenVertraege = new HashSet<DtoBenutzerfeldEinstellung>();

            this.InfoGrenzeEinstellungen = new HashSet<DtoInfoGrenzeEinstellung>();

            this.AntrittPrioritaeten = new HashSet<DtoWartungAntrittPrioritaet>();
        }

        /// <summary>
        /// Exposed as IEnumerable, so a caller may replace a set with any sequence, including one
        /// with duplicates.
        /// </summary>
        public IEnumerable<DtoBenutzerfeldEinstellung> BenutzerfeldEinstellungen { get; set; }

        public IEnumerable<DtoBenutzerfeldEinstellung> BenutzerfeldEinstellungenGeraete { get; set; }

        public IEnumerable<DtoBenutzerfeldEinstellung> BenutzerfeldEinstellungenTermine { get; set; }

        public IEnumerable<DtoBenutzerfeldEinstellung> BenutzerfeldEinstellungenVertraege { get; set; }


        public IEnumerable<DtoInfoGrenzeEinstellung> InfoGrenzeEinstellungen { get; set; }

        public IEnumerable<DtoWartungAntrittPrioritaet> AntrittPrioritaeten { get; set; }
    }
}
