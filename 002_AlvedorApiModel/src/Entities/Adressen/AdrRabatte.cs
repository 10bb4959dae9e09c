/*
 * Discount percentage for an address, catalogue and discount group, under its own string key.
 */
namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrRabatte
    {
        public string? RabattKey { get; set; }
        public string? AdrNrGes { get; set; }
        public string? Katalog { get; set; }
        public string? RabattGruppe { get; set; }
        public float? Rabatt { get; set; }
        public bool? CheckIndex { get; set; }
    }
}
