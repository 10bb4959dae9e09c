/*
 * One material line of a position, linking PosKey and ArtNr to quantities, net material and Rohst
 * values, and a long PosMatId; this file has no #nullable disable.
 */
using System;

namespace Alvedor.Api.Model.Entities.Projekt
{
    public partial class PosMat
    {
        public string PosKey { get; set; }
        public string ArtNr { get; set; }
        public string PosArt { get; set; }
        public double? Menge { get; set; }
        public double? MengeNetto { get; set; }
        public decimal? NettoMat { get; set; }
        public decimal? NettoRohst { get; set; }
        public string SatzSZ { get; set; }
        public short? KoArt { get; set; }
        public DateTime? CheckDate { get; set; }
        public string ProjNr { get; set; }
        public string Einheit { get; set; }
        public long PosMatId { get; set; }
        public string MatZTab { get; set; }
        public string ArtNrOrig { get; set; }
        /// <summary>
        /// MengeOrig is decimal? while Menge and MengeNetto are double?, so copying between them
        /// needs an explicit cast.
        /// </summary>
        public decimal? MengeOrig { get; set; }
    }
}
