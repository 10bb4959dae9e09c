/*
 * Top of the Aufmass chain: an AufmassKopf carries a ProjektNr and a Projekt reference and owns
 * the AufmassNr entries, which in turn own their Blaetter and those own their AufmassPosition
 * rows.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Projekt
{
#nullable disable
    public class AufmassKopf
    {
        public AufmassKopf()
        {
            // Starts empty so numbers can be added to a new head.
            AufmassNr = new HashSet<AufmassNr>();
        }

        public int AufmassKopfId { get; set; }
        public string ProjektNr { get; set; }
        public Projekt Projekt { get; set; }
        public string Grunddaten { get; set; }
        public string Kennung { get; set; }
        public DateTime? CheckDate { get; set; }
        public string GeaendertVon { get; set; }
        public DateTime? GeaendertAm { get; set; }
        public string ErstelltVon { get; set; }
        public DateTime? ErstelltAm { get; set; }

        public ICollection<AufmassNr> AufmassNr { get; set; }
    }
}
