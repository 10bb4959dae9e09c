using Alvedor.Api.Model.Values.Adresse;

namespace Alvedor.Api.Model.Entities.Adressen
{
    /// <summary>
    /// Single contact entry for an address, with an optional AnsprechpartnerId that ties it to a
    /// contact person. It also inherits the Adresse navigation.
    /// </summary>
    public class AdrKontakte : AdressVerknueft
    {
        public int KontaktId { get; set; }
        public string? AdrNrGes { get; set; }
        public Kontaktart? Kontaktart { get; set; }
        public string? Kontakt { get; set; }
        public string? KontaktName { get; set; }
        public string? Bemerkung { get; set; }
        public string? TelNrN { get; set; }
        /// <summary>
        /// Long, matching the type of AdrAnsprechpartner.AnsprechpartnerId.
        /// </summary>
        public long? AnsprechpartnerId { get; set; }
        public KontaktartTyp? KontaktartTyp { get; set; }
    }
}
