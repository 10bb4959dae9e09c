/*
 * Holds an automatic activity's settings: its type, Betreff, Info1 text, twenty user-field values,
 * department number, Selekt, BenutzerId and audit stamps. It is linked to activities through
 * WflowAktivitaetenToAutoAktivitaeten rows and to addresses through WflowAutoAktivitaetenAdressen
 * rows. It is linked to other automatic activities through WflowAutoAktivitaetenWorkflow rows,
 * where it may be parent or child. The constructor starts all four collections as empty HashSets.
 */
namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowAutoAktivitaeten
{
    public WflowAutoAktivitaeten()
    {
        AktivitaetenToAutoAktivitaeten = new HashSet<WflowAktivitaetenToAutoAktivitaeten>();
        AutoAktivitaetenAdressen = new HashSet<WflowAutoAktivitaetenAdressen>();
        AutoAktivitaetenWorkflowAutoAktivitaetenChild = new HashSet<WflowAutoAktivitaetenWorkflow>();
        AutoAktivitaetenWorkflowAutoAktivitaetenParent = new HashSet<WflowAutoAktivitaetenWorkflow>();
    }

    public int AutoAktivitaetenId { get; set; }
    /// <summary>
    /// A second type id beside ArtId; unlike ArtId it has no object property next to it.
    /// </summary>
    public int? ZuArtId { get; set; }
    public int? ArtId { get; set; }
    public WflowArten? Art { get; set; }
    public DateTime? DatumErfasst { get; set; }
    public string? UserErfasst { get; set; }
    public DateTime? DatumAenderung { get; set; }
    public string? UserAenderung { get; set; }
    /// <summary>
    /// An int here, while WflowAktivitaeten keeps its resubmission value as the date
    /// DatumWiedervorlage, so the two cannot be assigned directly.
    /// </summary>
    public int? Wiedervorlage { get; set; }
    public string? Betreff { get; set; }
    public string? Info1 { get; set; }
    public string? BenutzerFeld1 { get; set; }
    public string? BenutzerFeld2 { get; set; }
    public string? BenutzerFeld3 { get; set; }
    public string? BenutzerFeld4 { get; set; }
    public string? BenutzerFeld5 { get; set; }
    public string? BenutzerFeld6 { get; set; }
    public string? BenutzerFeld7 { get; set; }
    public string? BenutzerFeld8 { get; set; }
    public string? BenutzerFeld9 { get; set; }
    public string? BenutzerFeld10 { get; set; }
    /// <summary>
    /// These flags start as null, unlike the flag slots on WflowAktivitaeten, which start as false.
    /// </summary>
    public bool? BenutzerFeld11 { get; set; }
    public bool? BenutzerFeld12 { get; set; }
    public bool? BenutzerFeld13 { get; set; }
    public bool? BenutzerFeld14 { get; set; }
    public bool? BenutzerFeld15 { get; set; }
    public bool? BenutzerFeld16 { get; set; }
    public bool? BenutzerFeld17 { get; set; }
    public bool? BenutzerFeld18 { get; set; }
    public bool? BenutzerFeld19 { get; set; }
    public bool? BenutzerFeld20 { get; set; }
    /// <summary>
    /// Has no object beside it here, whereas WflowAktivitaeten pairs AbteilungsNr with an Abteilung
    /// object.
    /// </summary>
    public int? AbteilungsNr { get; set; }
    public int? SelektId { get; set; }
    public WflowSelekts? Selekt { get; set; }
    public string? BenutzerId { get; set; }
    public int? AnlegenBei { get; set; }
    public string? ProjektAmpelKennzeichen { get; set; }
    public short? ProjektAmpelSortierung { get; set; }
    public short? ProjektAmpelAnzahlTage { get; set; }
    public ICollection<WflowAktivitaetenToAutoAktivitaeten> AktivitaetenToAutoAktivitaeten { get; set; }
    public ICollection<WflowAutoAktivitaetenAdressen> AutoAktivitaetenAdressen { get; set; }
    /// <summary>
    /// WflowAutoAktivitaetenWorkflow rows join automatic activities as parent and child; these two
    /// collections are the two ends, so one instance can sit on both sides of different rows.
    /// </summary>
    public ICollection<WflowAutoAktivitaetenWorkflow> AutoAktivitaetenWorkflowAutoAktivitaetenChild { get; set; }
    public ICollection<WflowAutoAktivitaetenWorkflow> AutoAktivitaetenWorkflowAutoAktivitaetenParent { get; set; }
}
