/*
 * Holds one item row of a Vorgang. Keys and the article number are strings, quantity and hours are
 * nullable floats, and prices are nullable decimals. UpsizeTs is kept as raw bytes, and this class
 * never reads or sets it.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.Journal
{
    public class AngPos
    {
        public string VorgangsKey { get; set; }
        public string VorgangsNr { get; set; }
        public string PosKey { get; set; }
        public string ArtNr { get; set; }
        public float? Mengen { get; set; }
        public short? KoArt { get; set; }
        public decimal? VKMat { get; set; }
        public decimal? VKLohn { get; set; }
        public decimal? EKMat { get; set; }
        public float? Stunden { get; set; }
        public bool? Konv2Euro { get; set; }
        public byte[] UpsizeTs { get; set; }
    }
}
