using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Montageauftragsjournal;

/// <summary>
/// Montageauftrag (Tabelle MontJourn); die Vorgangsart unterscheidet die Untertypen.
/// </summary>
public class MontJourn
{
    public int MontJournId { get; set; }
    public Vorgangsart Vorgangsart { get; set; }
    public string VorgangsNr { get; set; }
    public string Montageauftragsnummer { get; set; }
    public string WAnlagenNr { get; set; }
    public Anlagenart? Anlagenart { get; set; }
    public Status Status { get; set; }
    public Auftragsart? MontageauftragsArt { get; set; }
    /// <summary>
    /// Held as MobStatus here, but MontJournMobLog records the values before and after as plain
    /// shorts.
    /// </summary>
    public MobStatus? MOBStatus { get; set; }
    public Abschlussart? AuftrErledigt { get; set; }
    public string AuftrErledigtZusatz { get; set; }
    public string AuftrAusgefArb { get; set; }
    public string AuftrGeber { get; set; }
    public string Betreff { get; set; }
    public string Bemerkung { get; set; }
    public string InfoFuerMonteur { get; set; }
    public string ExtAuftragsNummer { get; set; }
    public string RegiezuProjekt { get; set; }
    public string Qualifikation { get; set; }
    public string Unterzeichner { get; set; }
    public decimal? PlanStunden { get; set; }
    public short? MobBedarfsmeldung { get; set; }
    public bool? AnLevatisUebertragen { get; set; }
    public DateTime? Termin { get; set; }
    public DateTime? TerminBis { get; set; }
    public short? Folgeauftrag { get; set; }
    public string FolgeauftragBeschreibung { get; set; }
    public decimal? FolgeauftragPlanstunden { get; set; }
    public string NachunternehmerAdrKuerzel { get; set; }
    public string NachUnternehmerLeistungstext { get; set; }
    public string NachUnternehmerKonditionstext { get; set; }

    /// <summary>
    /// The address text is stored beside the Adresse link. Nothing in this class copies between
    /// them, so a change to one does not reach the other.
    /// </summary>
    public string Name { get; set; }
    public string Vorname { get; set; }
    public string Zusatz { get; set; }
    public string Strasse { get; set; }
    public string PLZ { get; set; }
    public string Ort { get; set; }
    public string Kontakt1 { get; set; }
    public string Kontakt2 { get; set; }
    public string Kontakt3 { get; set; }
    /// <summary>
    /// The same holds for the Rech fields and RechnungsAdresse.
    /// </summary>
    public string RechName { get; set; }
    public string RechVorname { get; set; }
    public string RechZusatz { get; set; }
    public string RechStrasse { get; set; }
    public string RechPLZ { get; set; }
    public string RechOrt { get; set; }

    public string CreateUser { get; set; }
    public DateTime? CreateDate { get; set; }
    public string EditUser { get; set; }
    public DateTime? EditDate { get; set; }

    public string AdrNrGes { get; set; }
    public AdrAdressen Adresse { get; set; }
    public long? LieferAdresseAnsprechpartnerId { get; set; }
    public string RechAdrNrGes { get; set; }
    public AdrAdressen RechnungsAdresse { get; set; }
    public long? RechnungAdresseAnsprechpartnerId { get; set; }

    public string KategorieId { get; set; }
    public KategorienVerzeichnisStruktur Kategorie { get; set; }
    public int? AbtNr { get; set; }
    public ErlGrp Abteilung { get; set; }
    public int? TerminId { get; set; }
    public MontStrgTermine MontStrgTermin { get; set; }
    public int? Hauptmonteur { get; set; }
    public Personal.Personal HauptmonteurPersonal { get; set; }

    /// <summary>
    /// All six collections start as empty sets, so a new order can take items without a null check.
    /// </summary>
    public ICollection<MontJournPos> Positionen { get; set; } = new HashSet<MontJournPos>();
    public ICollection<MontJournMonteureStunden> MonteureStunden { get; set; } = new HashSet<MontJournMonteureStunden>();
    public ICollection<MontJournAufmass> Aufmasse { get; set; } = new HashSet<MontJournAufmass>();
    public ICollection<MontJournBase64Items> Base64Items { get; set; } = new HashSet<MontJournBase64Items>();
    public ICollection<MontJournMobLog> MobLogs { get; set; } = new HashSet<MontJournMobLog>();
    public ICollection<MontJournTelefonAnnahme> TelefonAnnahmen { get; set; } = new HashSet<MontJournTelefonAnnahme>();
}

/// <summary>
/// Each subtype adds the one record it belongs to. MontJournMobilerMonteur adds none, so only its
/// type marks it.
/// </summary>
public class MontJournProjekt : MontJourn
{
    public Projekt.Projekt Projekt { get; set; }
}

public class MontJournRegie : MontJourn
{
    public Regie.Regie Regie { get; set; }
}

public class MontJournWartungAuftrag : MontJourn
{
    public Wartung.WartAuftraege WartungAuftrag { get; set; }
}

/// <summary>
/// Maintenance orders come in two subtypes: this one points to RegieWartung, and
/// MontJournWartungAuftrag points to WartAuftraege. Code that handles maintenance orders must cover
/// both.
/// </summary>
public class MontJournWartungAuftragV2 : MontJourn
{
    public Regie.RegieWartung WartungAuftragV2 { get; set; }
}

public class MontJournMobilerMonteur : MontJourn
{
}
