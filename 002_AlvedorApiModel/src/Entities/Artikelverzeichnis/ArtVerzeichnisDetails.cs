/*
 * One entry under an article directory node identified by VerzeichnisId. It gives a reference
 * number, an optional Bezugart kind, a catalog and a description.
 */
using Alvedor.Api.Model.Values.Artikel;

namespace Alvedor.Api.Model.Entities.Artikelverzeichnis
{
    public partial class ArtVerzeichnisDetails
    {
        public int IdDetails { get; set; }
        public int? VerzeichnisId { get; set; }
        public string Bezugsnummer { get; set; }
        public Bezugart? BezugsArt { get; set; }
        public string BezugsKatalog { get; set; }
        public string Beschreibung { get; set; }
    }
}
