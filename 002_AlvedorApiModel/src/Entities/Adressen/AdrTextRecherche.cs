/*
 * Search word entry pointing to an address number.
 */
namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrTextRecherche
    {
        public string? TextRechKey { get; set; }
        public string? SuchWort { get; set; }
        public string? AdrNrGes { get; set; }
    }
}
