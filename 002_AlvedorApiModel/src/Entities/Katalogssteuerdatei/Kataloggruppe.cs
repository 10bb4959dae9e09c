/*
 * Pairs an int key with the text of one catalog group.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.Katalogssteuerdatei
{
    public class Kataloggruppe
    {
        public int IdKatalogGruppe { get; set; }
        public string KatalogGruppe { get; set; }
    }
}
