/*
 * Holds a named selection whose Kataloge value is a single string, tied to a user by a string
 * BenutzerId.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.Katalogssteuerdatei
{
    public class KataloggruppenArtikelauswahl
    {
        public int IdKataloggruppeArtikelauswahl { get; set; }
        public string Bezeichnung { get; set; }
        public string Kataloge { get; set; }
        public string BenutzerId { get; set; }
    }
}
