/*
 * One logged receipt line with article catalog, number and text, and quantity, price and VAT rate
 * as floats, plus EK as a double. IdFk is a nullable long, the same type as KasseLogBeleg.Id.
 */
namespace Alvedor.Api.Model.Entities.BarverkaufProtokoll
{
    public class KasseLogBelegPos
    {
        public long Id { get; set; }
        public long? IdFk { get; set; }
        public int? BelegNr { get; set; }
        public string ArtKat { get; set; }
        public string ArtNr { get; set; }
        public string ArtText { get; set; }
        public float? Menge { get; set; }
        public float? EP { get; set; }
        public float? MwstSatz { get; set; }
        public short? KoArt { get; set; }
        public double? EK { get; set; }
    }
}
