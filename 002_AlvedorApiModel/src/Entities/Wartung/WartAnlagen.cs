/*
 * Data entity for one WartAnlagen record, whose lowercase name wartanlagen is one of the table
 * names GetDatabaseFamily maps to DatabaseFamily.Wartung. For each role (Anlage, Eigentuemer,
 * Mieter, Hausverwalter, Hausmeister, Paechter, Rechnung), it pairs a string ...Adr property with
 * an AdrAdressen navigation property. WartAuftraege points back to it through AnlagenNr and
 * Anlage, and this class lists those orders in its WartAuftraege collection.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Journal;

namespace Alvedor.Api.Model.Entities.Wartung;

public class WartAnlagen
{
    /// <summary>
    /// Both collections start empty, so code can add to Aktivitaeten and WartAuftraege on a new
    /// instance without a null check. Because they are HashSets, adding the same instance twice
    /// keeps one entry.
    /// </summary>
    public WartAnlagen()
    {
        Aktivitaeten = new HashSet<WflowAktivitaetenWartAnlage>();
        WartAuftraege = new HashSet<WartAuftraege>();
    }

    public string AnlagenNr { get; set; }

    public string AnlagenAdr { get; set; }

    public AdrAdressen AnlagenAdresse { get; set; }

    public string EigentuemerAdr { get; set; }

    public AdrAdressen EigentuemerAdresse { get; set; }

    public string MieterAdr { get; set; }

    public AdrAdressen MieterAdresse { get; set; }

    public string HausverwalterAdr { get; set; }

    public AdrAdressen HausverwalterAdresse { get; set; }

    public string HausmeisterAdr { get; set; }

    public AdrAdressen HausmeisterAdresse { get; set; }

    public string PaechterAdr { get; set; }

    public AdrAdressen PaechterAdresse { get; set; }

    public string RechnungsAdr { get; set; }

    public AdrAdressen RechnungsAdresse { get; set; }

    public string Bezeichnung { get; set; }

    public string AnlagenOrt { get; set; }

    /// <summary>
    /// Antritt is a nullable short, the same type as WartAntritt.Kennziffer.
    /// </summary>
    public short? Antritt { get; set; }

    public string Selekt { get; set; }

    public string InfoText { get; set; }

    public string Monteur { get; set; }

    public string TextNr2Abrech { get; set; }

    public string Bemerkungen { get; set; }

    public int? AbteilungsNr { get; set; }

    public ErlGrp Abteilung { get; set; }

    public string Brennstoffart { get; set; }

    public string ErfasstUser { get; set; }

    public DateTime? ErfasstDatum { get; set; }

    public string GeaendertUser { get; set; }

    public DateTime? GeaendertDatum { get; set; }

    public string LockedUser { get; set; }

    public DateTime? LockedDate { get; set; }

    public string TempSort { get; set; }

    public string ZuProjNr { get; set; }

    public string BenutzerFeld1 { get; set; }

    public string BenutzerFeld2 { get; set; }

    public string BenutzerFeld3 { get; set; }

    public string BenutzerFeld4 { get; set; }

    public string BenutzerFeld5 { get; set; }

    public string BenutzerFeld6 { get; set; }

    public string BenutzerFeld7 { get; set; }

    public string BenutzerFeld8 { get; set; }

    public string BenutzerFeld9 { get; set; }

    public string BenutzerFeld10 { get; set; }

    public string Qualifikation { get; set; }

    /// <summary>
    /// Wartvertrag is the only navigation marked nullable. The address and Abteilung navigations
    /// are declared non-nullable, but the constructor does not set them, so they stay null until
    /// they are loaded or assigned.
    /// </summary>
    public WartVertraege? Wartvertrag { get; set; }

    public ICollection<WflowAktivitaetenWartAnlage> Aktivitaeten { get; set; }

    public ICollection<WartAuftraege> WartAuftraege { get; set; }
}
