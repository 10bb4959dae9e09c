/*
 * One archive search hit, naming a process by an optional kind, its number and its subject.
 */
using Alvedor.Api.Model.Values.Archiv;

namespace Alvedor.Api.Service.Dto.Archiv
{
    public class DtoSearchResultArchivVorgang
    {
        public Bezugsart? Vorgangsart { get; set; }

        public string Vorgangsnummer { get; set; }

        public string Betreff { get; set; }
    }
}
