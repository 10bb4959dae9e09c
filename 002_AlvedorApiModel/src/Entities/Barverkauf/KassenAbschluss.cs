/*
 * Records a cash register closing: register number, user, end balance as a decimal, a closing date
 * string alongside a DateTime, and an Absolut flag.
 */
namespace Alvedor.Api.Model.Entities.Barverkauf
{
    public partial class KassenAbschluss
    {
        public int Id { get; set; }
        public string AbschlussDatum { get; set; }
        public decimal EndBestand { get; set; }
        public System.DateTime Datum { get; set; }
        public string BenutzerId { get; set; }
        public int KassenNr { get; set; }
        public bool Absolut { get; set; }
    }
}
