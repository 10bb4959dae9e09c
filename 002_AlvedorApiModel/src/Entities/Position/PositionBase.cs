/*
 * Holds one position with its key and numbering, quantity and price unit, and cost parts for
 * material, supplied material and equipment and labour. It also carries their N-prefixed variants,
 * sale prices, work times, VAT, texts, entry and change dates and original sale values per cost
 * part. The class only stores values. The per-quantity, per-unit and total relations noted on the
 * fields are not computed here, so whatever fills them must keep them consistent.
 */
namespace Alvedor.Api.Model.Entities.Position;

public class PositionBase
{
    // Schlüssel
    public string PosKey { get; set; } 

    // Menge
    public double? PosMenge { get; set; } 

    public double? PosAufmMenge { get; set; } 

    /// <summary>
    /// PosPEinh is the price unit that the totals described on the Mat, Zub and Lohn fields divide
    /// by. The class does no division, so a 0 or null here is left to the code that computes those
    /// totals.
    /// </summary>
    public double? PosPEinh { get; set; } 

    // Material pro PosMenge
    public double? PosMatM { get; set; } 

    // Material pro PosEinh
    public double? PosMatZ { get; set; } 

    // Material pro PosMenge/PosPEinh*PosMenge
    public double? PosMat { get; set; } 

    // Zuliefermaterial pro PosMenge
    public double? PosZubM { get; set; } 

    // Zuliefermaterial pro PosEinh
    public double? PosZubZ { get; set; } 

    // Zuliefermaterial pro  PosMenge/PosPEinh*PosMenge 
    public double? PosZub { get; set; } 

    // Geräte und Lohn pro PosMenge, sonderlbehandlung wenn PosMatZ or PosZubz ist -1
    public double? PosLohnW { get; set; } 

    // Geräte und Lohn pro PosEinh, sonderlbehandlung wenn PosMatZ or PosZubz ist -1
    public double? PosLohnB { get; set; } 

    // Geräte und Lohn pro PosEinh, sonderlbehandlung wenn PosMatZ or PosZubz ist -1
    public double? PosLohnM { get; set; } 

    // Geräte und Lohn pro PosMenge/PosPEinh*PosMenge, sonderlbehandlung wenn PosMatZ or PosZubz ist -1
    public double? PosLohn { get; set; } 

    // Einzel  
    public double? PosEP { get; set; } 

    // gesamt
    public double? PosGP { get; set; } 

    public double? PosAZtBNetto { get; set; } 

    public double? PosAZtWNetto { get; set; } 

    // NK
    public double? PosNMatM { get; set; }
    
    public double? PosNMatZ { get; set; } 

    // NK
    public double? PosNMat { get; set; } 

    // NK
    public double? PosNZubM { get; set; } 

    // NK
    public double? PosNZubZ { get; set; } 

    // NK
    public double? PosNZub { get; set; } 

    /// <summary>
    /// Three sale prices and a gross value, all double, while BruttoByIncl further down is decimal.
    /// </summary>
    public double? PosVK1 { get; set; } 

    public double? PosVK2 { get; set; } 

    public double? PosVK3 { get; set; } 

    public double? PosBrutto { get; set; } 

    /// <summary>
    /// Work time is split into PosAZtW and PosAZtB plus a combined PosAZt, named like the W and B
    /// split of PosLohnW and PosLohnB.
    /// </summary>
    public double? PosAZtW { get; set; } 

    public double? PosAZtB { get; set; } 

    public double? PosAZt { get; set; }

    // MwSt 
    public double? PosMwst { get; set; } 

    public DateTime? PosDatErfas { get; set; }

    public DateTime? PosDatAend { get; set; }

    public DateTime? PosDatKalk { get; set; }

    /// <summary>
    /// Most text fields from here on carry ?, while PosKey, PosTitel, PosSaKZ, PosSaSZ and PosAztEh
    /// are declared without it.
    /// </summary>
    public string? PosProj { get; set; }

    public string PosTitel { get; set; }

    public string? PosNr { get; set; }

    public string? PosUNr { get; set; }

    // Summe/NK/Text
    public string PosSaKZ { get; set; } 

    public string? PosTexKZ { get; set; }

    public string? PosArtNr { get; set; }

    public string? PosEinh { get; set; }

    public string? PosText1 { get; set; }

    public string? PosText2 { get; set; }

    // Langtext als Memo
    public string? PosLText { get; set; } 

    // Zeittabelle
    public string? PosZTab { get; set; } 

    public string? PosKalkMerk { get; set; }

    public string? PosVonErfas { get; set; }

    public string? PosVonAend { get; set; }

    public string? PosVerarb { get; set; }

    public decimal? BruttoByIncl { get; set; }

    public string? PosZsKZ { get; set; }

    public short? UPosDrucken { get; set; }

    /// <summary>
    /// PosNachlass and DelNotiz are float, unlike the double cost fields above.
    /// </summary>
    public float? PosNachlass { get; set; }

    public float? DelNotiz { get; set; }

    public byte[] PosBild { get; set; }

    public byte[] UpsizeTs { get; set; }

    public short? LtDrucken { get; set; }

    public string? AufmassZeile { get; set; }

    public string? PosInfo { get; set; }

    public string? SerienNrGUID { get; set; }

    /// <summary>
    /// The five ...Org fields hold sale values per cost part (Mat, Rohst, Zub, LohnB, LohnW), kept
    /// apart from the working cost fields above.
    /// </summary>
    public double? PosVKMatOrg { get; set; }

    public double? PosVKRohstOrg { get; set; }

    public double? PosVKZubOrg { get; set; }

    public double? PosVKLohnBOrg { get; set; }

    public double? PosVKLohnWOrg { get; set; }

    public string? PosTitel1 { get; set; }

    public string? PosTitel2 { get; set; }

    public string? PosTitel3 { get; set; }

    public string? PosTitel4 { get; set; }

    public string? PosTitel5 { get; set; }

    public string? PosLText255 { get; set; }

    public string? PosLTextXML { get; set; }

    /// <summary>
    /// Id is the only non-nullable number in the class, so a new object starts with 0.
    /// </summary>
    public long Id { get; set; }

    public int? LagerId { get; set; }

    public string? PosArtNrOrig { get; set; }

    public short? PosFlag { get; set; }

    public string? PosFremdOZ { get; set; }

    // 1 = Position  2 = Bestelldaten  6 = Sonstige
    public short? PosFunktion { get; set; } 

    // 1 = Position
    public string? PosFunktionsText { get; set; } 

    public bool? ZuAbschlagVorhanden { get; set; }

    public DateTime? CheckDate { get; set; }

    // Feld zum exportieren der StandardAufmass-Informationen
    public string PosSaSZ { get; set; } 

    public double? PosSaNT { get; set; } 

    /// <summary>
    /// PosKoArt is double here, while KoArt is short? in Arbeitszeit and PsPositionen and int? in
    /// PsPreisZusammensetzung, so values copied between them need a cast.
    /// </summary>
    public double? PosKoArt { get; set; } 
    public string PosAztEh { get; set; }

    public int? LvSeite { get; set; }
}
