/*
 * Holds one int count per related category of a process. Any count not set stays 0.
 */
namespace Alvedor.Api.Service.Dto.Vorgangsanzeige
{
    public class DtoVorgangAnzahlen
    {
        public int Angebote { get; set; }
        public int Rechnungen { get; set; }
        public int Bestellungen { get; set; }
        public int Montageauftraege { get; set; }
        public int Eingangsrechnungen { get; set; }
        public int ArchivEintraege { get; set; }
        public int Aktivitaeten { get; set; }
        public int Positionen { get; set; }
    }
}
