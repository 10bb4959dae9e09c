namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgTerminSerie
    {
        public int SerienId { get; set; }
        /// <summary>
        /// Both bounds are nullable, so a series can be stored without a start or an end.
        /// </summary>
        public System.Nullable<System.DateTime> Beginn { get; set; }
        public System.Nullable<System.DateTime> Ende { get; set; }
        /// <summary>
        /// Serien-Muster
        /// Format: [Kennung|Value...]x N = 4|1|5|1|0
        ///         [4=Anzahl gefundene Kennungen|1|Art 1=Daily|5=Anzahl Tage|1]
        /// </summary>
        public string SerienMuster { get; set; }
        public string AktualisiertesJahr { get; set; }
    }
}
