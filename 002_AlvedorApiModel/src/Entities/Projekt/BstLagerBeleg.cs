/*
 * A stock booking document of a Projekt: BelegNr, BelegBez and BelegDatum describe it,
 * LieferantAdr, Herkunft, BezugsNr and Fremdbeleg tie it to outside sources, and the
 * BstLagerBuchung rows in Buchungen hold its booked lines.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Projekt
{
#nullable disable
    public class BstLagerBeleg
    {
        public BstLagerBeleg()
        {
            Buchungen = new HashSet<BstLagerBuchung>();
        }

        /// <summary>
        /// ProjektBeleg has a counterpart of the same name on BstLagerBuchung, next to that class's
        /// Beleg reference.
        /// </summary>
        public string ProjektBeleg { get; set; }
        public string ProjNr { get; set; }
        public Projekt Projekt { get; set; }
        public string BelegNr { get; set; }
        public string BelegBez { get; set; }
        public DateTime? BelegDatum { get; set; }
        public string LieferantAdr { get; set; }
        /// <summary>
        /// Six numbered text fields rather than a list, so a seventh would need a new property.
        /// </summary>
        public string Bezeichnung1 { get; set; }
        public string Bezeichnung2 { get; set; }
        public string Bezeichnung3 { get; set; }
        public string Bezeichnung4 { get; set; }
        public string Bezeichnung5 { get; set; }
        public string Bezeichnung6 { get; set; }
        public string Herkunft { get; set; }
        public string BezugsNr { get; set; }
        public string Fremdbeleg { get; set; }
        public DateTime? DatumErfasst { get; set; }
        public string UserErfasst { get; set; }
        public DateTime? DatumAenderung { get; set; }
        public string UserAenderung { get; set; }
        public bool? RegieUebergeben { get; set; }

        public ICollection<BstLagerBuchung> Buchungen { get; set; }
    }
}
