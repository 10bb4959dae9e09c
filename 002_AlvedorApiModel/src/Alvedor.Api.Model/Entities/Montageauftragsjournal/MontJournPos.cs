using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Model.Entities.Montageauftragsjournal;

/// <summary>
/// Position eines Montageauftrags (Tabelle MontJournPos, Spalten wie Projekt-/Regiepositionen); PosSaKZ unterscheidet die Untertypen.
/// </summary>
public class MontJournPos
{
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
    public string PosBez { get; set; }
    public string PosText1 { get; set; }
    public string PosText2 { get; set; }
    public string PosLText { get; set; }
    public string PosEinh { get; set; }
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
    public string PosOrt { get; set; }
    public string PosUr { get; set; }
    public int? FkVertragId { get; set; }
    public DateTime? Termin { get; set; }
    public DateTime? CheckDate { get; set; }
    public DateTime? PosDatErfas { get; set; }
    public string PosVonErfas { get; set; }
    public DateTime? PosDatAend { get; set; }
    public string PosVonAend { get; set; }
    public ICollection<MontJournPosMat> Materialien { get; set; } = new HashSet<MontJournPosMat>();
}
