/*
 * Records a loan linked by BestKey and LieferKey to an order line and a delivery. It holds a due
 * return date, a short return marker, the actual return date and a byte array stamp.
 */
using System;

namespace Alvedor.Api.Model.Entities.Bestelldaten
{
    public partial class Leihstellung
    {
        public string LeihKey { get; set; }
        public string BestKey { get; set; }
        public string LieferKey { get; set; }
        public string Bezeichnung { get; set; }
        public DateTime? RueckGabeDatum { get; set; }
        public short? RueckGel { get; set; }
        public DateTime? RueckGelAm { get; set; }
        public byte[] UpsizeTs { get; set; }
    }
}
