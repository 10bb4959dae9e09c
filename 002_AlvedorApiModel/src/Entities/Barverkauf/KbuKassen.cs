/*
 * Configures one cash register: name, VAT account, optional cash-sale flag, start number and stock
 * location number.
 */
namespace Alvedor.Api.Model.Entities.Barverkauf
{
    public partial class KbuKassen
    {
        public int Id { get; set; }
        public string Bezeichnung { get; set; }
        public string MwstKonto { get; set; }
        public bool? Barverkauf { get; set; }
        public int? Startnummer { get; set; }
        public int? Lager { get; set; }
    }
}
