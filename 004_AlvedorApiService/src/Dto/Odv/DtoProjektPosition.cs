/*
 * Holds one ODV project position; PosTitelGesamt builds its display number from title, number and
 * sub-number.
 */
namespace Alvedor.Api.Service.Dto.Odv
{
    public class DtoProjektPosition
    {
        public long Id { get; set; }

        public string PosSaKz { get; set; }

        public string PosTitel { get; set; }

        public string PosNr { get; set; }

        public string PosUNr { get; set; }

        /// <summary>
        /// Title and sub-number add a dot only when non-empty. For example, title 2, number 3 and
        /// sub 1 give 2.3.1, while number 3 alone gives 3.
        /// </summary>
        public string PosTitelGesamt => (string.IsNullOrEmpty(PosTitel) ? string.Empty : PosTitel + ".") + PosNr + (string.IsNullOrEmpty(PosUNr) ? string.Empty : "." + PosUNr);

        public string PosText1 { get; set; }

        public decimal? PosAzt { get; set; }

        public decimal? PosMenge { get; set; }

        public string PosAztEh { get; set; }

        public string PosSaSz { get; set; }
    }
}
