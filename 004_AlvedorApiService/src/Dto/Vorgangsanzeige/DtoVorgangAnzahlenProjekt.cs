/*
 * Extends the base counts with two more ints for projects.
 */
namespace Alvedor.Api.Service.Dto.Vorgangsanzeige
{
    public class DtoVorgangAnzahlenProjekt : DtoVorgangAnzahlen
    {
        public int Regieauftraege { get; set; }
        public int Nachtraege { get; set; }
    }
}
