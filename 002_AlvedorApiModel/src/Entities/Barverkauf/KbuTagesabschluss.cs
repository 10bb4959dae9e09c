/*
 * Records a daily closing per register number: the date as a string, a decimal end balance and the
 * user name.
 */
namespace Alvedor.Api.Model.Entities.Barverkauf
{
    public partial class KbuTagesabschluss
    {
        public int Id { get; set; }
        public string Abschlussdatum { get; set; }
        public decimal Endbestand { get; set; }
        public string Benutzer { get; set; }
        public int Kassennummer { get; set; }
    }
}
