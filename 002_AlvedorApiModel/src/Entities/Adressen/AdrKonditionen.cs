/*
 * Payment condition row with discount rate, discount and net day counts, and related texts.
 * KonditionsNr is a short, the same type as AdrAdressen.ZahlungsKondition, and MahnSperre is
 * nullable here.
 */
namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrKonditionen
    {
        public short KonditionsNr { get; set; }
        public double? Skonto { get; set; }
        public short? SkontoTage { get; set; }
        public short? NettoTage { get; set; }
        public string? SkontoText { get; set; }
        public int? SkontoArt { get; set; }
        public int? SkontoUmfang { get; set; }
        public string? NichtSkontoFaehigeKostenArten { get; set; }
        public string? SkontoKurzText { get; set; }
        public bool? MahnSperre { get; set; }
        public string? SkontoTextAngebot { get; set; }
    }
}
