/*
 * Holds an employee's master data: contact details, birth, hiring and leaving dates, rate values,
 * a picture, remarks, leave and overtime balances and mobile-device settings. It also links to an
 * address, a standard working time and a department. Three child collections hold dated rate
 * records, per-year values and qualifications, and each child type points back through its own
 * Personal property.
 */
namespace Alvedor.Api.Model.Entities.Personal;

public class Personal
{
    /// <summary>
    /// Only the three collections are created here; Adresse, RegelArbeitszeit and Abteilung stay
    /// null until set.
    /// </summary>
    public Personal()
    {
        this.Bewertungen = new HashSet<PersonalBewertung>();
        this.Jahreswerte = new HashSet<PersonalJahreswerte>();
        this.Qualifikationen = new HashSet<PersonalQualifikation>();
    }

    public int PersonalNr { get; set; }

    public string Name { get; set; }

    public string Strasse { get; set; }

    public string Plz { get; set; }

    public string Ort { get; set; }

    public string Telefon { get; set; }

    public DateTime? Geburtstag { get; set; }

    public DateTime? Anstellung { get; set; }

    /// <summary>
    /// The four rate fields also appear in PersonalBewertung, which adds a GueltigAb date, so one
    /// employee can carry several dated sets of them.
    /// </summary>
    public decimal? Stundensatz { get; set; }

    public double? Insgemeinkosten { get; set; }

    public decimal? GesStundensatz { get; set; }

    public double? StdKorrFaktor { get; set; }

    public byte[] PersBild { get; set; }

    public string PersSozVersNr { get; set; }

    public string PersZusHinweis { get; set; }

    public bool? Konv2Euro { get; set; }

    public DateTime? Austritt { get; set; }

    public string LohnGruppe { get; set; }

    public int? StammKST { get; set; }

    public string ArbZeitGruppe { get; set; }

    public string UserErfasst { get; set; }

    public DateTime? DatumErfasst { get; set; }

    public string UserAenderung { get; set; }

    public DateTime? DatumAenderung { get; set; }

    /// <summary>
    /// AdrKuerzel is the text key beside the Adresse reference to an AdrAdressen entry.
    /// </summary>
    public string AdrKuerzel { get; set; }
    public Alvedor.Api.Model.Entities.Adressen.AdrAdressen Adresse { get; set; }

    public string PersBemerkung1 { get; set; }

    public string PersBemerkung2 { get; set; }

    public string PersBemerkung3 { get; set; }

    public string PersBemerkung4 { get; set; }

    public string PersBemerkung5 { get; set; }

    public double? PersRestUrlaub { get; set; }

    public double? PersJahresUrlaub { get; set; }

    public double? PersUeberstundenVorjahr { get; set; }

    public double? PersUeberstundenAktivjahr { get; set; }

    public int? RegelarbeitszeitId { get; set; }

    public RegelArbeitszeit RegelArbeitszeit { get; set; }

    public string BenutzerId { get; set; }

    public string PersArtikelNr { get; set; }

    public short? NullOK { get; set; }

    public string MobDeviceId { get; set; }

    public string MobMonteurLager { get; set; }

    public string SortIDX { get; set; }

    public short? BlueZone { get; set; }

    public short? BlueZoneStartAdresse { get; set; }

    /// <summary>
    /// AbtNr pairs with Abteilung, which is typed as ErlGrp rather than a dedicated department
    /// class.
    /// </summary>
    public int? AbtNr { get; set; }
    public Alvedor.Api.Model.Entities.Journal.ErlGrp Abteilung { get; set; }
    public ICollection<PersonalBewertung> Bewertungen { get; set; }

    public ICollection<PersonalJahreswerte> Jahreswerte { get; set; }

    public ICollection<PersonalQualifikation> Qualifikationen { get; set; }
}
