/*
 * Data entity for one WartAuftraege record, whose lowercase name GetDatabaseFamily maps to
 * DatabaseFamily.Wartung. It links to its WartAnlagen through AnlagenNr and the Anlage navigation,
 * the counterpart of WartAnlagen.WartAuftraege. It also carries status, scheduling, address,
 * department, category and audit values plus the referenced Termine.
 */
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Model.Entities.Wartung;

public class WartAuftraege
{
    /// <summary>
    /// Termine starts as an empty set, so a new instance can collect referenced entries without a
    /// null check.
    /// </summary>
    public WartAuftraege()
    {
        Termine = new HashSet<MontStrgTermineWartungsAuftrag>();
    }

    public string AuftragsNr { get; set; }

    public string AnlagenNr { get; set; }

    public WartAnlagen Anlage { get; set; }

    public DateTime? AnlageDatum { get; set; }

    /// <summary>
    /// Status is nullable, so a record can exist with no WartAuftragStatus value at all.
    /// </summary>
    public WartAuftragStatus? Status { get; set; }

    public string Betreff { get; set; }

    /// <summary>
    /// Date and time of day are kept in two separate nullable DateTime properties, TerminDatum and
    /// TerminUhrZeit; code that needs a single moment must combine them itself.
    /// </summary>
    public DateTime? TerminDatum { get; set; }

    public DateTime? TerminUhrZeit { get; set; }

    public string Monteur { get; set; }

    public string VerarbVoreinst { get; set; }

    public int? AngelegtMK { get; set; }

    public string Auftraggeber { get; set; }

    public int? AbtNr { get; set; }

    public ErlGrp Abteilung { get; set; }

    public DateTime? CheckDate { get; set; }

    public string KoArt { get; set; }

    public string RohstPr { get; set; }

    public string LohnVorg { get; set; }

    public string ProjAdr { get; set; }

    /// <summary>
    /// AuftragAdresse pairs with the string ProjAdr, not with a property named AuftragAdr.
    /// </summary>
    public Adressen.AdrAdressen AuftragAdresse { get; set; }

    public string SachBearb { get; set; }

    public string ExtAuftragsNr { get; set; }

    public string TerminText { get; set; }

    public bool? DruckeVertrPausch { get; set; }

    public string ECheck { get; set; }

    public int? Ebene { get; set; }

    public string Info1 { get; set; }

    public string Info2 { get; set; }

    public string Info3 { get; set; }

    public string MittelLohn { get; set; }
    public string ErfasstUser { get; set; }

    public DateTime? ErfasstDatum { get; set; }

    public string GeaendertUser { get; set; }

    public DateTime? GeaendertDatum { get; set; }

    public string Kondition { get; set; }

    public string KategorieId { get; set; }

    public Grunddaten.KategorienVerzeichnisStruktur Kategorie { get; set; }

    /// <summary>
    /// MontStrgTermineId is a single nullable id next to the Termine collection; nothing in this
    /// class keeps the two in step.
    /// </summary>
    public int? MontStrgTermineId { get; set; }

    public string HauptMonteur { get; set; }

    public string ZuProjNr { get; set; }

    public DateTime? AusfDatum { get; set; }

    public decimal? PlanStunden { get; set; }

    public string Qualifikation { get; set; }

    public string BenutzerFeld1 { get; set; }

    public string BenutzerFeld2 { get; set; }

    public string BenutzerFeld3 { get; set; }

    public string BenutzerFeld4 { get; set; }

    public string BenutzerFeld5 { get; set; }

    /// <summary>
    ///     Kennzeichnet die Datensätze die angepasst bzw zu nutzen sind, bei bereits vorhandener Datenbank
    /// </summary>
    public int? KonvertierungsFlag { get; set; }

    /// <summary>
    /// Liste mit referenzierten Terminen
    /// </summary>
    public ICollection<MontStrgTermineWartungsAuftrag> Termine { get; set; }
}
