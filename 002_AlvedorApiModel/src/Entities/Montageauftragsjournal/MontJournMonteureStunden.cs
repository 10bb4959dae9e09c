/*
 * Time record of one worker on one Montageauftrag. Personal, Lohnart and Tätigkeit are linked
 * through optional keys next to their navigation properties. Times appear both as text (Von, Bis)
 * and as numbers (Stunden, Minuten).
 */
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Values.Zeiterfassung;

namespace Alvedor.Api.Model.Entities.Montageauftragsjournal;

/// <summary>
/// Stunden eines Monteurs zu einem Montageauftrag
/// </summary>
public class MontJournMonteureStunden
{
    public int MontJournMonteureStundenId { get; set; }
    public int MontJournId { get; set; }
    public MontJourn MontJourn { get; set; }
    public int? PersNr { get; set; }
    public Personal.Personal Personal { get; set; }
    public int? LohnartId { get; set; }
    public LohnArten Lohnart { get; set; }
    public int? TaetigkeitenId { get; set; }
    public Taetigkeit Taetigkeit { get; set; }
    public string PersName { get; set; }
    public DateTime? Datum { get; set; }
    /// <summary>
    /// Von and Bis are stored as strings, so nothing at this level enforces a time format.
    /// </summary>
    public string Von { get; set; }
    public string Bis { get; set; }
    public double? Stunden { get; set; }
    public int? Minuten { get; set; }
    public decimal? FixBetrag { get; set; }
    public decimal? ErmBetrag { get; set; }
    public int? KoArt { get; set; }
    /// <summary>
    /// The start and stop coordinates are nullable doubles, so a missing position is null, not
    /// zero.
    /// </summary>
    public double? LATStart { get; set; }
    public double? LATStop { get; set; }
    public double? LONStart { get; set; }
    public double? LONStop { get; set; }
    public string Bemerkung { get; set; }
    public string BemerkungIntern { get; set; }
    /// <summary>
    /// Uebergeben is not nullable, so a new object starts as false.
    /// </summary>
    public bool Uebergeben { get; set; }
    public ZeitAppHerkunft? AusZeitApp { get; set; }
    public string CreateUser { get; set; }
    public DateTime? CreateDate { get; set; }
}
