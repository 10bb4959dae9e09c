/*
 * Holds a salutation with its availability status and an optional letter salutation id.
 */
using Alvedor.Api.Model.Values.Adresse;

namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrAnreden
    {
        public int AnredeId { get; set; }
        public string? Anrede { get; set; }
        public VerfuegbarStatus? AnredeStatus { get; set; }
        public int? BriefAnredeId { get; set; } // Fremdschlüssel
    }
}
