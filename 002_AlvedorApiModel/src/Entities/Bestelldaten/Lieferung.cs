/*
 * One delivery against an order line, keyed by the string LieferKey and linked through BestKey and
 * BestellNr. It records the delivery note number and date, quantity as a float, booking target,
 * and who entered and checked it. It also holds the invoice number, date and values.
 */
using System;

namespace Alvedor.Api.Model.Entities.Bestelldaten
{
    public partial class Lieferung
    {
        public string LieferKey { get; set; }
        public string BestKey { get; set; }
        public string BestellNr { get; set; }
        public string LSNr { get; set; }
        public DateTime? LSDatum { get; set; }
        public float? LieferMenge { get; set; }
        public string Bemerkung { get; set; }
        public short? BuchungsMK { get; set; }
        public string BuchungAuf { get; set; }
        public string ErfasstDurch { get; set; }
        public DateTime? ErfasstAm { get; set; }
        public byte[] UpsizeTs { get; set; }
        public double? RechWert { get; set; }
        public double? RechRohstWert { get; set; }
        public DateTime? GeprueftAm { get; set; }
        public string GeprueftDurch { get; set; }
        public DateTime? RechDatum { get; set; }
        public string RechNr { get; set; }
        /// <summary>
        /// KVDatum is a string, not a DateTime like the other dates in this record.
        /// </summary>
        public string KVDatum { get; set; }
        public string InfoFeld { get; set; }
        public bool? ERBChecked { get; set; }
        public string SerienNrGUID { get; set; }
    }
}
