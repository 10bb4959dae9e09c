/*
 * A cash book voucher with its number, register, dates, subject, gross amount, and optional cheque
 * and non-cash details. The constructor starts Buchungen as an empty HashSet of KbuBuchungen,
 * which holds the booking lines of this voucher.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Barverkauf
{
    public partial class KbuBelege
    {
        public KbuBelege()
        {
            Buchungen = new HashSet<KbuBuchungen>();
        }

        public int Id { get; set; }
        public int BelegNr { get; set; }
        public int KassenNr { get; set; }
        public string QuittungsNr { get; set; }
        /// <summary>
        /// Belegdatum and Erfassungsdatum are required DateTime values, while DatumFiBu and
        /// Buchungsdatum may be null.
        /// </summary>
        public DateTime Belegdatum { get; set; }
        public DateTime Erfassungsdatum { get; set; }
        public string Betreff { get; set; }
        /// <summary>
        /// A decimal keeps money amounts free of binary rounding, unlike the float amounts in the
        /// receipt log entities.
        /// </summary>
        public decimal Bruttobetrag { get; set; }
        public string BenutzerId { get; set; }
        public DateTime? DatumFiBu { get; set; }
        public bool? BemerkungVor { get; set; }
        public int? Kassenabschluss { get; set; }
        public string ScheckAussteller { get; set; }
        public string ScheckNr { get; set; }
        public string BLZ { get; set; }
        public bool? TagesabschlussDurchgefuehrt { get; set; }
        public short Kennzeichen { get; set; }
        public DateTime? Buchungsdatum { get; set; }
        public string UnbarArt { get; set; }
        public ICollection<KbuBuchungen> Buchungen { get; set; }
    }
}
