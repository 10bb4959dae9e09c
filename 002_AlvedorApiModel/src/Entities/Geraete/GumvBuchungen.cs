namespace Alvedor.Api.Model.Entities.Geraete;

/// <summary>
/// Data-only record keyed by BuchungsId, with dates, int and short codes, a decimal total and
/// create and edit audit fields. Every other field is nullable.
/// </summary>
public class GumvBuchungen
{
    public int BuchungsId { get; set; }
    public string? Geraetenummer { get; set; }
    public DateTime? Ausgabedatum { get; set; }
    public DateTime? Ruecknahmedatum { get; set; }
    public DateTime? VorRuecknahmeDatum { get; set; }
    public string? Vorgangsnummer { get; set; }
    public int? PersNr { get; set; }
    public short? Vorgangsart { get; set; }
    public string? Bemerkung { get; set; }
    public string? Bemerkungrueckgabe { get; set; }
    public bool? Abgeschlossen { get; set; }
    public int? Zustand { get; set; }
    public int? Verrechnungsart { get; set; }
    /// <summary>
    /// Anzahltage and Gesamtbetrag are stored, not derived from the dates above, so they can
    /// disagree with Ausgabedatum and Ruecknahmedatum.
    /// </summary>
    public int? Anzahltage { get; set; }
    public decimal? Gesamtbetrag { get; set; }
    /// <summary>
    /// ZustandAlt is a second int beside Zustand, and nothing here copies one into the other.
    /// </summary>
    public int? ZustandAlt { get; set; }
    public string? EditUser { get; set; }
    public DateTime? EditDate { get; set; }
    public string? CreateUser { get; set; }
    public DateTime? CreateDate { get; set; }
    public string? Mitarbeiter { get; set; }
}
