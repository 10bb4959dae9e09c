/*
 * Holds the same totals as Angebot for one offer number, but as nullable decimals, together with
 * the IsoCodeFw string. It has no reference to Angebot, so the only link between them is the
 * shared AngebotsNr string.
 */
#nullable disable

namespace Alvedor.Api.Model.Entities.Journal
{
    public class AngebotFw
    {
        public string AngebotsNr { get; set; }
        public string IsoCodeFw { get; set; }
        public decimal? Materialwert { get; set; }
        public decimal? Lohnwert { get; set; }
        public decimal? LohnStd { get; set; }
        public decimal? ZuAbschlagWert { get; set; }
        public decimal? UStBasis { get; set; }
        public decimal? UStWert { get; set; }
        public decimal? Bruttowert { get; set; }
        public bool? Konv2Euro { get; set; }
        public byte[] UpsizeTs { get; set; }
    }
}
