namespace Alvedor.Api.Model.Entities.Geraete;

/// <summary>
/// Data-only record keyed by Reparaturnummer. Every other field is nullable, and the class has no
/// logic.
/// </summary>
public class GumvReparatur
{
    public int Reparaturnummer { get; set; }
    public string? Geraetenummer { get; set; }
    public DateTime? Reparaturbeginn { get; set; }
    public DateTime? Reparaturende { get; set; }
    /// <summary>
    /// Reparaturkosten is a decimal stored as given, not computed from Reparaturbeginn and
    /// Reparaturende.
    /// </summary>
    public decimal? Reparaturkosten { get; set; }
    /// <summary>
    /// Zustandaus and Zustandein are independent int codes, and nothing here checks one against the
    /// other.
    /// </summary>
    public int? Zustandaus { get; set; }
    public int? Zustandein { get; set; }
    public string? Bemerkung { get; set; }
    public bool? Abgeschlossen { get; set; }
    public string? Reparaturadresse { get; set; }
    public string? EditUser { get; set; }
    public DateTime? EditDate { get; set; }
    public string? CreateUser { get; set; }
    public DateTime? CreateDate { get; set; }
    public short? Maengel { get; set; }
    public string? KST { get; set; }
    public string? KTR { get; set; }
    public string? BSKM { get; set; }
    /// <summary>
    /// Zusatz1 to Zusatz3 are free string fields with no typing or validation here.
    /// </summary>
    public string? Zusatz1 { get; set; }
    public string? Zusatz2 { get; set; }
    public string? Zusatz3 { get; set; }
    public string? Sachkonto { get; set; }
    public string? Betreff { get; set; }
    public short? Belegherkunft { get; set; }
    public short? ReparaturArt { get; set; }
}
