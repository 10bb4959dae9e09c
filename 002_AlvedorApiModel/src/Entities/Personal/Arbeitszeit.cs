/*
 * Describes one booked time or wage entry. The base class carries every data field: employee, wage
 * type, project number, date, hours, amounts and entry and change info. Five subclasses each add
 * one reference to a different parent object, so the same row shape can sit under a project, a
 * Regie, a maintenance system, a maintenance order or a RegieWartung.
 */
namespace Alvedor.Api.Model.Entities.Personal;

public class Arbeitszeit
{
    public string BelegNr { get; set; }
    /// <summary>
    /// PersonalNr is the number form of the employee, and the Personal property below holds the
    /// object itself; either may be null.
    /// </summary>
    public int? PersonalNr { get; set; }
    public Personal Personal { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// LohnArtId sits beside the Lohnart reference to a LohnArten entry, whose own number field is
    /// LohnArten.LohnArt.
    /// </summary>
    public int? LohnArtId { get; set; }
    public LohnArten Lohnart { get; set; }
    public string LohnMerker { get; set; }
    public string ProjektNr { get; set; }
    public DateTime? Datum { get; set; }
    public short? KalenderWoche { get; set; }
    /// <summary>
    /// StdBzwAnzahl is a double while Minuten further down is an int, and the class keeps both
    /// without any conversion between them.
    /// </summary>
    public double? StdBzwAnzahl { get; set; }
    public decimal? FixBetrag { get; set; }
    public decimal? Lohn { get; set; }
    public decimal? BewertLohn { get; set; }
    public decimal? ErmBetrag { get; set; }
    public short? AztVerarb { get; set; }
    public bool? DatenUebernommen { get; set; }
    public string PosKey { get; set; }
    public string Bemerkung { get; set; }
    public bool? Konv2Euro { get; set; }
    public Alvedor.Api.Model.Values.ArbeitszeitVorgangsart VorgangsArt { get; set; }
    public string KTR { get; set; }
    public string KST { get; set; }
    public string UserErfasst { get; set; }
    public DateTime? DatumErfasst { get; set; }
    public string UserAenderung { get; set; }
    public DateTime? DatumAenderung { get; set; }
    /// <summary>
    /// Start and end times are stored as text here, unlike FeierTage, which keeps VonUhrzeit and
    /// BisUhrzeit as DateTime?.
    /// </summary>
    public string VonUhrzeit { get; set; }
    public string BisUhrzeit { get; set; }
    public short? IsGleitzeit { get; set; }
    public double? BerTage { get; set; }
    public DateTime? VerrechnetAm { get; set; }
    /// <summary>
    /// ArbeitsZeitId is the only non-nullable number in the class, so a new object starts with 0.
    /// </summary>
    public long ArbeitsZeitId { get; set; }
    public short? Herkunft { get; set; }
    /// <summary>
    /// Number form of the MontJournMonteureStunden reference declared further down.
    /// </summary>
    public int? MontJournMonteureStundenId { get; set; }
    public int? Minuten { get; set; }
    public string HerkunftKey { get; set; }
    public int? TaetigkeitenId { get; set; }
    public Alvedor.Api.Model.Entities.Montageauftragsjournal.MontJournMonteureStunden MontJournMonteureStunden { get; set; }
    public short? KoArt { get; set; }
    public DateTime? SyncDate { get; set; }
}

/// <summary>
/// Subclass for entries under a project; the base field ProjektNr holds the project number as text
/// beside this object reference.
/// </summary>
public class ArbeitszeitProjekt : Arbeitszeit
{
    public Alvedor.Api.Model.Entities.Projekt.Projekt Projekt { get; set; }
}
public class ArbeitszeitRegie : Arbeitszeit
{
    public Alvedor.Api.Model.Entities.Regie.Regie Regie { get; set; }
}
public class ArbeitszeitWartungAnlage : Arbeitszeit
{
    public Alvedor.Api.Model.Entities.Wartung.WartAnlagen WartungAnlage { get; set; }
}
public class ArbeitszeitWartungAuftrag : Arbeitszeit
{
    public Alvedor.Api.Model.Entities.Wartung.WartAuftraege WartungAuftrag { get; set; }
}
public class ArbeitszeitWartungAuftragV2 : Arbeitszeit
{
    public Alvedor.Api.Model.Entities.Regie.RegieWartung WartungAuftragV2 { get; set; }
}
