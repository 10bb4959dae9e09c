/*
 * A general ledger account keyed by the string KontoNr. It has up to three optional tax keys, an
 * in/out marker and a byte array stamp.
 */
namespace Alvedor.Api.Model.Entities.Barverkauf
{
    public partial class SachKonten
    {
        public string KontoNr { get; set; }
        public string Bezeichnung { get; set; }
        public short? SteuerSchl { get; set; }
        public short? EinAusgabeKenn { get; set; }
        public byte[] UpsizeTs { get; set; }
        public short? SteuerSchl2 { get; set; }
        public short? SteuerSchl3 { get; set; }
    }
}
