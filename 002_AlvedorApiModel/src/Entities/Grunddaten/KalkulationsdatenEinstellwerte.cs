/*
 * Holds settings for one MandantenNr as two parallel blocks of nine fields each, one prefixed Proj
 * and one prefixed Reg, plus who changed the settings last and when.
 */
namespace Alvedor.Api.Model.Entities.Grunddaten;
public partial class KalkulationsdatenEinstellwerte
{
    public long Id { get; set; }
    /// <summary>
    /// Nullable here, although MandantenNr is required in Kalkulationsdaten.
    /// </summary>
    public string? MandantenNr { get; set; }
    public bool? ProjZubehoerUebernehmen { get; set; }
    public bool? ProjArbZeitUebernehmen { get; set; }
    public bool? ProjSoEKFallsVorhanden { get; set; }
    public bool? ProjMitVerglNrnArbeiten { get; set; }
    public bool? ProjVKPreisLogischRunden { get; set; }
    public bool? ProjMitKalkEinheitenArbeiten { get; set; }
    /// <summary>
    /// The int? fields hold codes whose values are not defined in this class, and null means no
    /// value was stored.
    /// </summary>
    public int? ProjBasisBruttoermittlung { get; set; }
    public int? ProjMinStdOderEinheiten { get; set; }
    public decimal? ProjVKFaktorRohstoffe { get; set; }
    public bool? RegZubehoerUebernehmen { get; set; }
    public bool? RegArbZeitUebernehmen { get; set; }
    public bool? RegSoEKFallsVorhanden { get; set; }
    public bool? RegMitVerglNrnArbeiten { get; set; }
    public bool? RegVKPreisLogischRunden { get; set; }
    public bool? RegMitKalkEinheitenArbeiten { get; set; }
    public int? RegBasisBruttoermittlung { get; set; }
    public int? RegMinStdOderEinheiten { get; set; }
    public decimal? RegVKFaktorRohstoffe { get; set; }
    public DateTime? EinstellungGeaendertAm { get; set; }
    public string? EinstellungGeaendertDurch { get; set; }
}
