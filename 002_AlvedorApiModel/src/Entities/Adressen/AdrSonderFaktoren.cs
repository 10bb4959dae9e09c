/*
 * Special factor for an address and cost type, with integer material and labour values.
 */
namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrSonderFaktoren
    {
        public string? SonderFaktorKey { get; set; }
        public string? AdrNrGes { get; set; }
        public int? KostenArt { get; set; }
        public double? SonderFaktor { get; set; }
        public int? Material { get; set; }
        public int? Lohn { get; set; }
    }
}
