/*
 * Models one Blatt of an AufmassNr: the Aufmass reference leads up to the numbered Aufmass,
 * Positionen leads down to the AufmassPosition rows recorded on this Blatt, and four fields track
 * who created and last changed it.
 */
using Alvedor.Api.Model.Entities.Position;
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Projekt
{
#nullable disable
    public class AufmassBlatt
    {
        public AufmassBlatt()
        {
            Positionen = new HashSet<AufmassPosition>();
        }

        public int AufmassBlattNrId { get; set; }
        public int? AufmassNrId { get; set; }
        public AufmassNr Aufmass { get; set; }
        public int? Blatt { get; set; }
        public int? UBlatt { get; set; }
        public string GeaendertVon { get; set; }
        public DateTime? GeaendertAm { get; set; }
        public string ErstelltVon { get; set; }
        public DateTime? ErstelltAm { get; set; }

        public ICollection<AufmassPosition> Positionen { get; set; }
    }
}
