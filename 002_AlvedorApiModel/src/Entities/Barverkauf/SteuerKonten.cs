/*
 * A tax entry keyed by the short SteuerSchl, giving an optional float rate, VAT account, country
 * code and note. SachKonten holds short tax keys of the same type.
 */
namespace Alvedor.Api.Model.Entities.Barverkauf
{
    public partial class SteuerKonten
    {
        public short SteuerSchl { get; set; }
        public float? SteuerSatz { get; set; }
        public string MwstKonto { get; set; }
        public byte[] UpsizeTs { get; set; }
        public string LaenderKZ { get; set; }
        public int? SteuerSchluessel { get; set; }
        public string Bemerkung { get; set; }
    }
}
