/*
 * Links an address number to a distribution list by its id.
 */
namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrAdressVerteiler
    {
        /// <summary>
        /// AdressVerteilerKey is a separate string from the pair it links.
        /// </summary>
        public string? AdressVerteilerKey { get; set; }
        public string? AdrNrGes { get; set; }
        public int? VerteilerId { get; set; }
    }
}
