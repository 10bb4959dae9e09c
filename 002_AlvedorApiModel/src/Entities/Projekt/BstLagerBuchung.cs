/*
 * One booked line of a BstLagerBeleg, with a long Id, its Beleg reference, position fields (Titel,
 * PosNr, UPosNr, PosKey), article data, the booked Menge and price fields, and create, change and
 * booking dates. ProjNr and BelegNr also exist on BstLagerBeleg, so a line carries them even
 * without its Beleg loaded.
 */
using System;

namespace Alvedor.Api.Model.Entities.Projekt
{
#nullable disable
    public class BstLagerBuchung
    {
        public long Id { get; set; }
        public string ProjektBeleg { get; set; }
        public BstLagerBeleg Beleg { get; set; }
        public string ProjNr { get; set; }
        public string BelegNr { get; set; }
        public string Titel { get; set; }
        public string PosNr { get; set; }
        public string UPosNr { get; set; }
        public string PosKey { get; set; }
        public string Katalog { get; set; }
        public string ArtNr { get; set; }
        public string Kurztext1 { get; set; }
        public string Kurztext2 { get; set; }
        public string BemerkungIntern { get; set; }
        public string LagerNr { get; set; }
        public string HerkunftPosKey { get; set; }
        public string FremdbelegBstlg { get; set; }
        /// <summary>
        /// KoArt is a short? here while Projekt.KoArt is a string, so comparing the two needs a
        /// conversion.
        /// </summary>
        public short? KoArt { get; set; }
        public string MengenEinh { get; set; }
        /// <summary>
        /// Quantities and prices use decimal? rather than double?, so base-ten amounts keep exact
        /// digits; PosMat mixes both types.
        /// </summary>
        public decimal? Menge { get; set; }
        public DateTime? CheckDate { get; set; }
        public int? PreisEH { get; set; }
        public decimal? NettoMatpEH { get; set; }
        public decimal? NettoRohstpEH { get; set; }
        public decimal? NettoMat { get; set; }
        public decimal? NettoRohst { get; set; }
        public decimal? NettoPreis { get; set; }
        public decimal? BruttoPrs { get; set; }
        public DateTime? DatumErfasst { get; set; }
        public string UserErfasst { get; set; }
        public DateTime? DatumAenderung { get; set; }
        public string UserAenderung { get; set; }
        public string SerienNrGUID { get; set; }
        public string PosBebuchLagerOrt { get; set; }
        public string InRegieUebernommen { get; set; }
        public DateTime? DatumBuchung { get; set; }
        public string MMInfo { get; set; }
        public string Herkunft { get; set; }
    }
}
