/*
 * One line of an incoming invoice, tied to it by the int BelegId, the same type as
 * ExtRechBelegeingang.Id. It holds the article, names, quantity, price, net line value, unit, two
 * discounts and two typed surcharges, plus the order, delivery note and invoice numbers it refers
 * to.
 */
using System;

namespace Alvedor.Api.Model.Entities.Bestelldaten
{
    public partial class ExtRechBelegeingangPos
    {
        public int BelegId { get; set; }
        public int PosNr { get; set; }
        public string Artikelnummer { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public double? Menge { get; set; }
        public double? Einzelpreis { get; set; }
        public double? Nettopositionswert { get; set; }
        public string ME { get; set; }
        public double? PE { get; set; }
        public double? Rabatt1 { get; set; }
        public double? Rabatt2 { get; set; }
        public double? MwstSatz { get; set; }
        public string Rechposnr { get; set; }
        public string Bestellnr { get; set; }
        public int? Bestellposnr { get; set; }
        public string AuftragNr { get; set; }
        public double? Zuschlag1 { get; set; }
        public string Zuschlag1Typ { get; set; }
        public double? Zuschlag2 { get; set; }
        public string Zuschlag2Typ { get; set; }
        public DateTime? StatusAm { get; set; }
        public string StatusDurch { get; set; }
        public string Lieferscheinnummer { get; set; }
        public DateTime? Lieferscheindatum { get; set; }
        public string Rechnungsnummer { get; set; }
        public double? Rohstoffanteil { get; set; }
        /// <summary>
        /// LieferKey and BestKey are strings with the same names as the keys of Lieferung and
        /// BestellPos, so a line can be traced to a delivery and an order line.
        /// </summary>
        public string LieferKey { get; set; }
        public int? Status { get; set; }
        public string BestKey { get; set; }
    }
}
