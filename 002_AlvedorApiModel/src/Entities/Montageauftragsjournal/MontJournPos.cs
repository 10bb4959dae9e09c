/*
 * Position of a Montageauftrag, identified by the string PosKey and bound to its journal by
 * MontJournId. It holds key and text columns, quantities, prices, cost splits and audit dates,
 * plus a set of materials. The calculation columns after the inline comment are plain nullable
 * values with no logic of their own.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Model.Entities.Montageauftragsjournal;

/// <summary>
/// Position eines Montageauftrags (Tabelle MontJournPos, Spalten wie Projekt-/Regiepositionen); PosSaKZ unterscheidet die Untertypen.
/// </summary>
public class MontJournPos
{
    /// <summary>
    /// PosKey is the position's identifying string. MontJournPosMat and MontJournPosLager each
    /// carry a PosKey that points back to a position.
    /// </summary>
    public string PosKey { get; set; }
    public string PosKeyORG { get; set; }
    public int MontJournId { get; set; }
    public MontJourn MontJourn { get; set; }
    public Positionsart Positionsart { get; set; }
    public string PosSaKZ { get; set; }
    public string PosSaSZ { get; set; }
    public string PosZsKZ { get; set; }
    public string PosTexKZ { get; set; }
    public string PosProj { get; set; }
    public string PosNr { get; set; }
    public string PosUNr { get; set; }
    public string PosTitel { get; set; }
    public string PosArtNr { get; set; }
    public string PosText1 { get; set; }
    public string PosText2 { get; set; }
    public string PosLText { get; set; }
    public string PosEinh { get; set; }
    /// <summary>
    /// Quantities and prices are nullable doubles, so sums over them need null handling. Double
    /// arithmetic can also leave small rounding residues, for example 0.1 + 0.2 gives
    /// 0.30000000000000004.
    /// </summary>
    public double? PosMenge { get; set; }
    public double? PosPEinh { get; set; }
    public double? PosEP { get; set; }
    public double? PosGP { get; set; }
    public double? PosMat { get; set; }
    public double? PosMatM { get; set; }
    public double? PosNMat { get; set; }
    public double? PosLohn { get; set; }
    public string PosAZtEH { get; set; }
    public double? PosKoArt { get; set; }
    public double? PosVK1 { get; set; }
    public double? PosVK2 { get; set; }
    public double? PosVK3 { get; set; }
    public int? FkVertragId { get; set; }
    public DateTime? Termin { get; set; }
    public DateTime? CheckDate { get; set; }
    public DateTime? PosDatErfas { get; set; }
    public string PosVonErfas { get; set; }
    public DateTime? PosDatAend { get; set; }
    public string PosVonAend { get; set; }
    /// <summary>
    /// Materialien starts as an empty HashSet, so it is never null on a new object. MontJournPosMat
    /// does not override Equals, so the set keeps each material object once by reference.
    /// </summary>
    public ICollection<MontJournPosMat> Materialien { get; set; } = new HashSet<MontJournPosMat>();

    // Spalten wie PositionBase: MontageAuftragService (004) kopiert die Positionen des Vorgangs hierher
    public double? PosAufmMenge { get; set; }
    public double? PosMatZ { get; set; }
    public double? PosZubM { get; set; }
    public double? PosZubZ { get; set; }
    public double? PosZub { get; set; }
    public double? PosLohnW { get; set; }
    public double? PosLohnB { get; set; }
    public double? PosLohnM { get; set; }
    public double? PosAZtWNetto { get; set; }
    public double? PosNMatM { get; set; }
    public double? PosNMatZ { get; set; }
    public double? PosNZubM { get; set; }
    public double? PosNZubZ { get; set; }
    public double? PosNZub { get; set; }
    public double? PosBrutto { get; set; }
    public double? PosAZtW { get; set; }
    public double? PosAZtB { get; set; }
    public double? PosAZt { get; set; }
    public double? PosMwst { get; set; }
    public DateTime? PosDatKalk { get; set; }
    public string PosZTab { get; set; }
    public string PosKalkMerk { get; set; }
    public string PosVerarb { get; set; }
    /// <summary>
    /// BruttoByIncl is decimal while the other amounts are double. Mixing them in arithmetic needs
    /// an explicit conversion.
    /// </summary>
    public decimal? BruttoByIncl { get; set; }
    public bool? UPosDrucken { get; set; }
    /// <summary>
    /// PosNachlass and DelNotiz are float, unlike the double columns around them, so assigning a
    /// double to them needs a cast.
    /// </summary>
    public float? PosNachlass { get; set; }
    public float? DelNotiz { get; set; }
    public bool? LtDrucken { get; set; }
    public string PosInfo { get; set; }
    public DateTime? CheckDateORG { get; set; }
    public string SerienNrGUID { get; set; }
    public double? PosSaNT { get; set; }
    public int? LvSeite { get; set; }
}
