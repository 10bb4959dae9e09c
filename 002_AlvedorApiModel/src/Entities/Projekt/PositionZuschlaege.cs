/*
 * Holds, per Position, the PositionZuschlaege figures as nullable doubles: quantities, the Mat,
 * NMat, Zub, NZub, Lohn and AZt groups, EP and GP values, and a few text codes. It points back
 * through PosKey and the Position reference, matching Position.Zuschlag on the other side.
 */
namespace Alvedor.Api.Model.Entities.Projekt
{
    public partial class PositionZuschlaege
    {
        public long Id { get; set; }
        public string PosProj { get; set; }
        public string PosKey { get; set; }
        public Position Position { get; set; }
        /// <summary>
        /// Typ is a non-nullable int, so an unset value reads as 0.
        /// </summary>
        public int Typ { get; set; }
        public double? PosMenge { get; set; }
        public double? PosAufmMenge { get; set; }
        public double? PosMatM { get; set; }
        public double? PosMatZ { get; set; }
        public double? PosMat { get; set; }
        public double? PosZubM { get; set; }
        public double? PosZubZ { get; set; }
        public double? PosZub { get; set; }
        public double? PosLohnW { get; set; }
        public double? PosLohnB { get; set; }
        public double? PosLohn { get; set; }
        public double? PosEP { get; set; }
        public double? PosGP { get; set; }
        public double? PosNMatM { get; set; }
        public double? PosNMatZ { get; set; }
        public double? PosNMat { get; set; }
        public double? PosNZubM { get; set; }
        public double? PosNZubZ { get; set; }
        public double? PosNZub { get; set; }
        public double? PosAZtB { get; set; }
        public double? PosAZtW { get; set; }
        public double? PosAZt { get; set; }
        /// <summary>
        /// Netto variants of PosAZtB and PosAZtW sit beside the plain ones.
        /// </summary>
        public double? PosAZtBNetto { get; set; }
        public double? PosAZtWNetto { get; set; }
        public string PosSaKZ { get; set; }
        public string PosSaSZ { get; set; }
        public int? PosSaNT { get; set; }
        public string PosAZtEH { get; set; }
    }
}
