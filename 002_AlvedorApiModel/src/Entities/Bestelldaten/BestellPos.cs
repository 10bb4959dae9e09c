/*
 * One line of a purchase order, keyed by the string BestKey and tied to its Bestellung through
 * BestellNr. It carries project and position numbers, two article catalog and number pairs, texts,
 * ordered quantity, unit and net price. It also holds up to three discounts with memos, a status
 * and audit fields. The constructor starts Lieferungen as an empty HashSet for the deliveries
 * recorded against this line.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Bestelldaten
{
    public partial class BestellPos
    {
        public BestellPos()
        {
            Lieferungen = new HashSet<Lieferung>();
        }

        public string BestKey { get; set; }
        public int? BestLfdNr { get; set; }
        public string BestellNr { get; set; }
        public Bestellung Bestellung { get; set; }
        public string ProjNr { get; set; }
        public string PosTitel { get; set; }
        public string PosNr { get; set; }
        public string PosUNr { get; set; }
        public string ArtKat { get; set; }
        public string ArtNr { get; set; }
        public string SArtKat { get; set; }
        public string SArtNr { get; set; }
        public string ArtText1 { get; set; }
        public string ArtText2 { get; set; }
        /// <summary>
        /// BestMenge is a float while BestAbrufMenge is a double, so arithmetic mixing the two
        /// widens to double.
        /// </summary>
        public float? BestMenge { get; set; }
        public string Einheit { get; set; }
        /// <summary>
        /// The prices are decimals, while the three discounts below are floats.
        /// </summary>
        public decimal? NettoEP { get; set; }
        public decimal? RohstAnteil { get; set; }
        public string Zuschlagssatz { get; set; }
        public DateTime? RueckGeliefertAm { get; set; }
        public bool? Konv2Euro { get; set; }
        public int? PreisEH { get; set; }
        public string PosKey { get; set; }
        public string ArtLText { get; set; }
        public decimal? NNettoEP { get; set; }
        public float? Rabatt1 { get; set; }
        public float? Rabatt2 { get; set; }
        public float? Rabatt3 { get; set; }
        public string RabattMemo1 { get; set; }
        public string RabattMemo2 { get; set; }
        public string RabattMemo3 { get; set; }
        public int? Status { get; set; }
        public string UserCreate { get; set; }
        public string UserEdit { get; set; }
        public DateTime? DateCreate { get; set; }
        public DateTime? DateEdit { get; set; }
        public string ZusatzText { get; set; }
        public int? KoArt { get; set; }
        public double? BestAbrufMenge { get; set; }
        public string PosNrGH { get; set; }
        public string PosUNrGH { get; set; }
        public string AbrufVereinbarungPosKey { get; set; }
        /// <summary>
        /// Lieferung carries BestKey and BestellNr, the same strings that identify this line and
        /// its order.
        /// </summary>
        public ICollection<Lieferung> Lieferungen { get; set; }
    }

}
