/*
 * Holds one working-time line of a construction-diary entry. No navigation property ties
 * IdBautagebuch to a Bautagebuch object.
 */
namespace Alvedor.Api.Model.Entities.Bautagebuch
{
    public class BauTageBuchArbZeiten
    {
        public long Id { get; set; }
        public int? IdBautagebuch { get; set; }
        public int? PersNr { get; set; }
        public int? LohnArt { get; set; }
        public double? SollAZ { get; set; }
        /// <summary>
        /// IstVon and IstBis are strings, unlike the numeric IstAZ, so times are not computed from
        /// them here.
        /// </summary>
        public string IstVon { get; set; }
        public string IstBis { get; set; }
        public double? IstAZ { get; set; }
        public double? RegieStunden { get; set; }
        public short? RegieNrType { get; set; }
        public string RegiePosArtNr { get; set; }
    }
}
