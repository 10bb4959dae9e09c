/*
 * Bank master row referenced by AdrAdressen.BankId, holding the name, BLZ and BIC.
 */
namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrBanken
    {
        public int BankId { get; set; }
        public string? Bank { get; set; }
        public string? BLZ { get; set; }
        public string? BLZN { get; set; }
        public string? BIC { get; set; }
    }
}
