/*
 * Plain data holder for one position row, keyed by the string PosKey and also carrying a
 * non-nullable long Id. Most numeric fields are nullable doubles, but BruttoByIncl is a nullable
 * decimal and PosNachlass and DelNotiz are nullable floats, so arithmetic across them needs
 * explicit conversions. Text, date and code fields are nullable throughout, so a freshly
 * constructed instance has every value null except Id, which is 0. PosKey is also null on a new
 * instance despite its non-nullable type.
 */
using System;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Projekt;

namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartAuftragPos
{
    /// <summary>
    /// The only non-nullable string; = null! silences the compiler's nullable warning but leaves
    /// the value null until assigned, so a new instance must have it set before it is read.
    /// </summary>
    public string PosKey { get; set; } = null!;

    public double? PosSaNT { get; set; }

    public double? PosMenge { get; set; }

    public double? PosAufmMenge { get; set; }

    public double? PosPEinh { get; set; }

    public double? PosMatM { get; set; }

    public double? PosMatZ { get; set; }

    public double? PosMat { get; set; }

    public double? PosZubM { get; set; }

    public double? PosZubZ { get; set; }

    public double? PosZub { get; set; }

    public double? PosLohnW { get; set; }

    public double? PosLohnB { get; set; }

    public double? PosLohnM { get; set; }

    public double? PosLohn { get; set; }

    public double? PosEP { get; set; }

    public double? PosGP { get; set; }

    public double? PosAZtBNetto { get; set; }

    public double? PosAZtWNetto { get; set; }

    /// <summary>
    /// PosKoArt is a nullable double, while WartAuftragMat.KoArt is a nullable short, so copying or
    /// comparing codes between them needs a conversion; for example 2.0 casts to 2.
    /// </summary>
    public double? PosKoArt { get; set; }

    public double? PosNMatM { get; set; }

    public double? PosNMatZ { get; set; }

    public double? PosNMat { get; set; }

    public double? PosNZubM { get; set; }

    public double? PosNZubZ { get; set; }

    public double? PosNZub { get; set; }

    public double? PosVK1 { get; set; }

    public double? PosVK2 { get; set; }

    public double? PosVK3 { get; set; }

    public double? PosBrutto { get; set; }

    public double? PosAZtW { get; set; }

    public double? PosAZtB { get; set; }

    public double? PosAZt { get; set; }

    public double? PosMwst { get; set; }

    public DateTime? PosDatErfas { get; set; }

    public DateTime? PosDatAend { get; set; }

    public DateTime? PosDatKalk { get; set; }

    public string? PosProj { get; set; }

    public string? PosTitel { get; set; }

    public string? PosNr { get; set; }

    public string? PosUNr { get; set; }

    public string? PosSaKZ { get; set; }

    public string? PosSaSZ { get; set; }

    public string? PosTexKZ { get; set; }

    public string? PosArtNr { get; set; }

    public string? PosEinh { get; set; }

    public string? PosText1 { get; set; }

    public string? PosText2 { get; set; }

    public string? PosLText { get; set; }

    public string? PosZTab { get; set; }

    public string? PosAZtEH { get; set; }

    public string? PosKalkMerk { get; set; }

    public string? PosVonErfas { get; set; }

    public string? PosVonAend { get; set; }

    public string? PosVerarb { get; set; }

    /// <summary>
    /// Unlike the neighbouring double amounts this is a nullable decimal; C# has no implicit
    /// conversion between double and decimal, so combining it with PosGP or PosBrutto needs an
    /// explicit cast.
    /// </summary>
    public decimal? BruttoByIncl { get; set; }

    public DateTime? CheckDate { get; set; }

    public int? LvSeite { get; set; }

    public string? PosZsKZ { get; set; }

    public short? UPosDrucken { get; set; }

    public float? PosNachlass { get; set; }

    public float? DelNotiz { get; set; }

    public byte[]? UpsizeTs { get; set; }

    public short? LtDrucken { get; set; }

    public string? AufmassZeile { get; set; }

    public string? PosInfo { get; set; }

    public string? SerienNrGUID { get; set; }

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
    /// Non-nullable, so it reads 0 on a new instance rather than null.
    /// </summary>
    public long Id { get; set; }

    public int? LagerId { get; set; }

    public string? PosArtNrOrig { get; set; }

    /// <summary>
    /// 0 nur Lohnpositionen. 1 Lohn-Lohnpositionen(für Hintergrundfarbe im WeOf)
    /// </summary>
    public short? PosFlag { get; set; }

    public string? PosFremdOZ { get; set; }

    /// <summary>
    /// 0: Leistungspos; 1: Materialbedarfsliste; 2: Terminbedarfsliste
    /// </summary>
    public short? PosFunktion { get; set; }

    public string? PosFunktionsText { get; set; }

    public bool? ZuAbschlagVorhanden { get; set; }

    /// <summary>
    /// The constructor sets nothing, so every property keeps its default: null, or 0 for Id.
    /// </summary>
    public WartAuftragPos()
    {
    }

}
