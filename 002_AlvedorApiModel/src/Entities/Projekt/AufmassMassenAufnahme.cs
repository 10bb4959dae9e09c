/*
 * Records one Massen entry of a Projekt with a double? Ergebnis, its RechenAnsatz, Raum and edit
 * stamps, plus the AufmassPosition rows linked to it. AufmassErlaeuterungId and
 * AufmassZeilenTextId are plain ints here, without the navigation references AufmassPosition has.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Projekt
{
    public class AufmassMassenAufnahme
    {
        public AufmassMassenAufnahme()
        {
            // Empty, not null, on a new instance.
            AufmassPosition = new HashSet<AufmassPosition>();
        }

        public int MassenId { get; set; }
        public string ProjektNr { get; set; }
        public Projekt Projekt { get; set; }
        public double? Ergebnis { get; set; }
        public int? AufmassErlaeuterungId { get; set; }
        public int? AufmassZeilenTextId { get; set; }
        public string RechenAnsatz { get; set; }
        public string Benutzer1 { get; set; }
        public string Raum { get; set; }
        public string GeaendertVon { get; set; }
        public DateTime? GeaendertAm { get; set; }
        public string ErstelltVon { get; set; }
        public DateTime? ErstelltAm { get; set; }
        public int? SortIndex { get; set; }

        public ICollection<AufmassPosition> AufmassPosition { get; set; }
    }
}
