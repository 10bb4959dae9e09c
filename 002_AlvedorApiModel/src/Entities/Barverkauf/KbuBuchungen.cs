/*
 * One booking line of a KbuBelege voucher. It holds the account, and net, tax and gross amounts as
 * decimals, with a tax id and integer rate, cost fields, and a department reference.
 */
namespace Alvedor.Api.Model.Entities.Barverkauf
{
    public partial class KbuBuchungen
    {
        public int Id { get; set; }
        public int BelegNr { get; set; }
        public KbuBelege Beleg { get; set; }
        public string KontoNr { get; set; }
        public decimal Netto { get; set; }
        public decimal MwSt { get; set; }
        public int MwstId { get; set; }
        public int MwStSatz { get; set; }
        public decimal Brutto { get; set; }
        public string KTR { get; set; }
        public string KST { get; set; }
        public int KoArt { get; set; }
        /// <summary>
        /// AbtNr pairs with the Abteilung object of type ErlGrp, which Bestellung also uses for its
        /// department.
        /// </summary>
        public int AbtNr { get; set; }
        public Journal.ErlGrp Abteilung { get; set; }
        public string Bemerkung { get; set; }
        public string VorgangsNr { get; set; }
        public int? Vorgang { get; set; }
    }
}
