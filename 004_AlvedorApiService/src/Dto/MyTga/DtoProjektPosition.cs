/*
 * Carries one project position as plain settable properties that mirror its Pos-prefixed fields:
 * title, number and sub-number parts, quantity and unit, article number, texts and two decimal
 * price values.
 */
namespace Alvedor.Api.Service.Dto.MyTga
{
    public class DtoProjektPosition
    {
        public string PosKey { get; set; }

        public string PosProj { get; set; }

        public string PosTitel { get; set; }

        public string PosNr { get; set; }

        public string PosUNr { get; set; }

        public decimal? PosMenge { get; set; }

        public string PosEinh { get; set; }

        public string PosArtNr { get; set; }

        public string PosText1 { get; set; }

        public string PosText2 { get; set; }

        public string PosLText { get; set; }

        /// <summary>
        /// Held separately from PosLText; nothing here builds one from the other.
        /// </summary>
        public string PosLTextKomplett { get; set; }

        public string PosSaKZ { get; set; }

        public string PosSaSZ { get; set; }

        public decimal? PosEp { get; set; }

        public decimal? PosGp { get; set; }
    }
}
