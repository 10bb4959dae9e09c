/*
 * Models an activity: its scalar fields, the lookup objects that its id fields point to, and
 * collections of addresses, infos, users, sub-activity links, cross-links and links to automatic
 * activities. The constructor creates most of these collections empty, so callers can add to a
 * fresh instance at once. The subclasses below share all of this. Each adds one nullable reference
 * to a Projekt, Regie, RebEinRechnung, Bestellung, AdrAdressen or WartAnlagen record.
 * WflowAktivitaetenSonstiges adds nothing.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Aktivitaet;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowAktivitaeten
{
    /// <summary>
    /// Each collection assigned here starts as an empty HashSet, so adding to Adressen or Users on
    /// a new instance needs no null check. None of these row types overrides equality, so adding
    /// the same object twice stores it once.
    /// </summary>
    public WflowAktivitaeten()
    {
        Adressen = new HashSet<WflowAdressen>();
        AktivitaetenToAutoAktivitaeten = new HashSet<WflowAktivitaetenToAutoAktivitaeten>();
        Infos = new HashSet<WflowInfos>();
        HauptAktivitaeten = new HashSet<WflowUnterAktivitaeten>();
        UnterAktivitaeten = new HashSet<WflowUnterAktivitaeten>();
        Users = new HashSet<WflowUsers>();
        VerknuepfungenChild = new HashSet<WflowVerknuepfungen>();
        VerknuepfungenParent = new HashSet<WflowVerknuepfungen>();
    }

    #region normale Felder

    /// <summary>
    /// Child rows such as WflowAdressen, WflowInfos, WflowUsers and WflowHilfreich carry this value
    /// in their own AktivitaetenId.
    /// </summary>
    public int AktivitaetenId { get; set; }
    /// <summary>
    /// A new instance starts at -1 rather than null, so a check for null alone will treat a fresh
    /// activity as having an Ansprechpartner id set.
    /// </summary>
    public long? AnsprechpartnerId { get; set; } = -1;
    public string? AdrNrGes { get; set; }
    public AdrAdressen? Hauptadresse { get; set; }
    public AdrAnsprechpartner? Ansprechpartner { get; set; }
    public AktivitaetVorgangsart Vorgang { get; set; }
    public string VorgangsNr { get; set; }
    /// <summary>
    /// Holds the ArtId of the WflowArten in Art; WflowArten.Aktivitaeten holds activities of this
    /// shape.
    /// </summary>
    public int? ArtId { get; set; }
    public WflowArten? Art { get; set; }
    public MontStrgTermine? Termin { get; set; }
    public AktivitaetStatus? Status { get; set; }
    /// <summary>
    /// Refers to WflowPrioritaeten.PrioritaetenId, whose Aktivitaeten collection holds activities
    /// like this one.
    /// </summary>
    public int? PrioritaetId { get; set; }
    public WflowPrioritaeten? Prioritaet { get; set; }
    public string? Betreff { get; set; }
    public string? UserErfasst { get; set; }
    public string? UserAenderung { get; set; }
    public DateTime? DatumWiedervorlage { get; set; }
    public string? UserErledigt { get; set; }
    public string? EigentuemerId { get; set; }
    /// <summary>
    /// Ten text slots come first, then ten flag slots. WflowArten carries one Bezeichnung string
    /// for each of the twenty slots and a format for the first ten.
    /// </summary>
    public string? Benutzerfeld1 { get; set; }
    public string? Benutzerfeld2 { get; set; }
    public string? Benutzerfeld3 { get; set; }
    public string? Benutzerfeld4 { get; set; }
    public string? Benutzerfeld5 { get; set; }
    public string? Benutzerfeld6 { get; set; }
    public string? Benutzerfeld7 { get; set; }
    public string? Benutzerfeld8 { get; set; }
    public string? Benutzerfeld9 { get; set; }
    public string? Benutzerfeld10 { get; set; }
    /// <summary>
    /// The flag slots start as false, not null, on a new instance, whereas the matching flags on
    /// WflowAutoAktivitaeten start as null.
    /// </summary>
    public bool? Benutzerfeld11 { get; set; } = false;
    public bool? Benutzerfeld12 { get; set; } = false;
    public bool? Benutzerfeld13 { get; set; } = false;
    public bool? Benutzerfeld14 { get; set; } = false;
    public bool? Benutzerfeld15 { get; set; } = false;
    public bool? Benutzerfeld16 { get; set; } = false;
    public bool? Benutzerfeld17 { get; set; } = false;
    public bool? Benutzerfeld18 { get; set; } = false;
    public bool? Benutzerfeld19 { get; set; } = false;
    public bool? Benutzerfeld20 { get; set; } = false;
    public int? AbteilungsNr { get; set; }
    public ErlGrp? Abteilung { get; set; }
    /// <summary>
    /// Refers to WflowSelekts.SelektId, whose Aktivitaeten collection holds activities like this
    /// one.
    /// </summary>
    public int? SelektId { get; set; }
    public WflowSelekts? Selekt { get; set; }
    public int? TerminId { get; set; }
    /// <summary>
    /// An int? here, while WflowArten.CheckListe is a bool?, so a value cannot be copied between
    /// the two without conversion.
    /// </summary>
    public int? CheckListe { get; set; }
    public string? AktiveRueckmeldungUser { get; set; }
    /// <summary>
    /// A new instance starts with the enum value Nie instead of null.
    /// </summary>
    public AktiveRueckmeldungArt? AktiveRueckmeldungArt { get; set; } = Values.AktiveRueckmeldungArt.Nie;
    public string? UnteraktivitaetenIds { get; set; }
    public string? VorherigerEigentuemer { get; set; }
    public bool? Privat { get; set; }
    public DateTime? DatumZuErledigenBis { get; set; }
    public string? UserZuErledigenBis { get; set; }
    public DateTime? DatumErfasst { get; set; }
    public DateTime? DatumAenderung { get; set; }
    public DateTime? DatumErledigt { get; set; }
    public ErfassungsArt? ErfassungsArt { get; set; }
    public long? ArchivId { get; set; }
    public string? ProjektAmpelKennzeichen { get; set; }
    public short? ProjektAmpelSortierung { get; set; }
    public short? ProjektAmpelAnzahlTage { get; set; }
    public DateTime? MeilensteinDatum { get; set; }
    public string? VorgangsNr2 { get; set; }
    public Anlagenart? Anlagenart { get; set; }

    #endregion

    #region Collections

    /// <summary>
    /// Adressen and Infos hold rows that implement IZuAktivitaetGehoerend and point back through
    /// their own AktivitaetenId and Aktivitaet.
    /// </summary>
    public ICollection<WflowAdressen> Adressen { get; set; }
    public ICollection<WflowAktivitaetenToAutoAktivitaeten> AktivitaetenToAutoAktivitaeten { get; set; }
    public ICollection<WflowInfos> Infos { get; set; }
    /// <summary>
    /// Both hold WflowUnterAktivitaeten link rows, and each row names one Haupt and one Unter
    /// activity. The two collections are the two ends of that link, so one activity can appear on
    /// either side.
    /// </summary>
    public ICollection<WflowUnterAktivitaeten> HauptAktivitaeten { get; set; }
    public ICollection<WflowUnterAktivitaeten> UnterAktivitaeten { get; set; }
    public ICollection<WflowUsers> Users { get; set; }
    /// <summary>
    /// Both hold WflowVerknuepfungen rows, each naming a Parent and a Child activity. The two
    /// collections give the two ends of that link.
    /// </summary>
    public ICollection<WflowVerknuepfungen> VerknuepfungenChild { get; set; }
    public ICollection<WflowVerknuepfungen> VerknuepfungenParent { get; set; }
    public ICollection<WflowHilfreich> Hilfreich { get; set; }

    #endregion
}

/// <summary>
/// Adds only the Projekt reference; every base field and collection is inherited unchanged.
/// </summary>
public class WflowAktivitaetenProjekt : WflowAktivitaeten
{
    public Projekt.Projekt? Projekt { get; set; }
}

/// <summary>
/// Adds only the Regie reference.
/// </summary>
public class WflowAktivitaetenRegie : WflowAktivitaeten
{
    public Regie.Regie? Regie { get; set; }
}

/// <summary>
/// Adds only the RebEinRechnung reference.
/// </summary>
public class WflowAktivitaetenEingangsrechnung : WflowAktivitaeten
{
    public Eingangsrechnungsbuch.RebEinRechnung? Eingangsrechnung { get; set; }
}

/// <summary>
/// Adds only the Bestellung reference.
/// </summary>
public class WflowAktivitaetenBestellung : WflowAktivitaeten
{
    public Bestellung? Bestellung { get; set; }
}

/// <summary>
/// Adds an AdrAdressen reference separate from the inherited Hauptadresse.
/// </summary>
public class WflowAktivitaetenAdresse : WflowAktivitaeten
{
    public AdrAdressen? Adresse { get; set; }
}

/// <summary>
/// Adds only the WartAnlagen reference.
/// </summary>
public class WflowAktivitaetenWartAnlage : WflowAktivitaeten
{
    public WartAnlagen? WartungsAnlage { get; set; }
}

/// <summary>
/// Adds no member, so it is a WflowAktivitaeten with no extra record reference.
/// </summary>
public class WflowAktivitaetenSonstiges : WflowAktivitaeten
{
}
