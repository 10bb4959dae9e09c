/*
 * Extends PositionBase with a single PositionZuschlaege, two wage fields and the AufmassPosition
 * rows booked against this Position, starting that collection empty.
 */
using Alvedor.Api.Model.Entities.Position;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Projekt
{
#nullable disable
    public class Position : PositionBase
    {
        public Position()
        {
            AufmassPositionen = new HashSet<AufmassPosition>();
        }

        public PositionZuschlaege Zuschlag { get; set; }
        public short? MKLohnLeistung { get; set; }
        public double? LohnLeistungNetto { get; set; }

        public ICollection<AufmassPosition> AufmassPositionen { get; set; }
    }
}
