/*
 * Holds a letter salutation text with its availability status, keyed by BriefAnredeId.
 */
using Alvedor.Api.Model.Values.Adresse;

namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrBriefAnreden
    {
        public int BriefAnredeId { get; set; }
        public string? BriefAnrede { get; set; }
        public VerfuegbarStatus? BriefAnredeStatus { get; set; }
    }
}
