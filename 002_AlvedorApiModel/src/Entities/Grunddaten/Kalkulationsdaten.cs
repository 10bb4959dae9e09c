/*
 * Holds calculation settings for one Kostenart and MandantenNr. Most fields come in matching
 * pairs, one prefixed Proj and one prefixed Regie or Reg, so a field added or renamed on one side
 * has a counterpart to check on the other.
 */
namespace Alvedor.Api.Model.Entities.Grunddaten;
public partial class Kalkulationsdaten
{
    public long Id { get; set; }
    /// <summary>
    /// Non-nullable, so an unset value reads as 0 rather than null.
    /// </summary>
    public int Kostenart { get; set; }
    public string MandantenNr { get; set; } = null!;
    public string? Bezeichnung { get; set; }
    public int? ErloesGruppe { get; set; }
    public string? UserErfasst { get; set; }
    public DateTime? DatumErfasst { get; set; }
    public string? UserAenderung { get; set; }
    public DateTime? DatumAenderung { get; set; }
    /// <summary>
    /// The nullable bool fields here have three states: null is distinct from false, and callers
    /// must decide how to read it.
    /// </summary>
    public bool? KoaAktiv { get; set; }
    public decimal? GKMaterialProz { get; set; }
    public decimal? GKRohstoffProz { get; set; }
    public decimal? AZtKorrF { get; set; }
    public bool? Neutral { get; set; }
    public string? ProjMaterial { get; set; }
    public decimal? ProjFaktor { get; set; }
    public string? ProjLohn { get; set; }
    public string? RegieMaterial { get; set; }
    public decimal? RegieFaktor { get; set; }
    public string? RegieLohn { get; set; }
    public bool? SperreProjekt { get; set; }
    public bool? SperreRegie { get; set; }
    public decimal? VK1Proj { get; set; }
    public decimal? VK2Proj { get; set; }
    public decimal? VK3Proj { get; set; }
    public decimal? PrsProSProj { get; set; }
    public decimal? VK1Reg { get; set; }
    public decimal? VK2Reg { get; set; }
    public decimal? VK3Reg { get; set; }
    public decimal? PrsProSReg { get; set; }
}
