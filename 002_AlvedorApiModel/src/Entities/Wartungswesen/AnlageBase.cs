using System;
using Wartung = Alvedor.Api.Model.Entities.Adressen;
using Journal = Alvedor.Api.Model.Entities.Journal;

namespace Alvedor.Api.Model.Entities.Wartungswesen;

/// <summary>
/// Fields shared by plant records. WartungRahmenanlage derives from it directly.
/// </summary>
public abstract class AnlageBase
{
    /// <summary>
    /// The null! initializer only silences the nullable warning. The value stays null until it is
    /// assigned.
    /// </summary>
    public string AnlagenNr { get; set; } = null!;

    /// <summary>
    /// Holds the department number as a plain int, so it is 0 when never set. Abteilung is a
    /// separate reference that stays null until assigned.
    /// </summary>
    public int Abteilungsnummer { get; set; }

    /// <summary>
    /// Declared nullable, so the null! initializer has no effect beyond null itself.
    /// </summary>
    public Journal.ErlGrp? Abteilung { get; set; } = null!;

    public string? Bemerkung { get; set; }

    public string? Bezeichnung { get; set; }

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

    public string? Benutzerfeld11 { get; set; }

    public string? Benutzerfeld12 { get; set; }

    public string? Benutzerfeld13 { get; set; }

    public string? Benutzerfeld14 { get; set; }

    public string? Benutzerfeld15 { get; set; }
    
    public string? Benutzerfeld16 { get; set; }

    public string? Benutzerfeld17 { get; set; }

    public string? Benutzerfeld18 { get; set; }

    public string? Benutzerfeld19 { get; set; }

    public string? Benutzerfeld20 { get; set; }

    // EIGENTÜMER
    /// <summary>
    /// Kuerzel zur Adresse des Anlageneigentümers 
    /// </summary>
    public string? AdresseEigentuemerKuerzel { get; set; } = null!;

    /// <summary>
    /// Adresse des Auftraggebers (Verweis aus tblAdressen) (tblWartung_Anlagen.AdrNr = tblAdressen.AdrNr)
    /// </summary>
    public Adressen.AdrAdressen AdresseEigentuemer { get; set; } = null!;

    /// <summary>
    /// Ansprechpartner zu Eigentümer
    /// </summary>
    public long? AnsprechpartnerIdEigentuemer { get; set; }

    /// <summary>
    /// Ansprechpartner zum AGG
    /// </summary>
    public Adressen.AdrAnsprechpartner AnsprechpartnerEigentuemer { get; set; } = null!;

    /// <summary>
    /// Non-nullable, so an unset value is DateTime.MinValue rather than null.
    /// </summary>
    public DateTime ErfasstDatum { get; set; }

    public string ErfasstUser { get; set; } = null!;

    /// <summary>
    /// Null means the record has not been recorded as changed. ErfasstDatum and ErfasstUser have no
    /// such null state.
    /// </summary>
    public DateTime? GeaendertDatum { get; set; }

    public string? GeaendertUser { get; set; }

    /// <summary>
    /// Notizen aus dem Anlagen-Fenster; proj: webtexte
    /// </summary>
    public string? InfoText { get; set; }

    /// <summary>
    /// Anlagenmonteur (menschlich)
    /// </summary>
    public string? Monteur { get; set; }

    // RECHNUNGSEMPFAENGER
    public string? AdresseRechnungKuerzel { get; set; } = null!;

    /// <summary>
    /// Typed as non-nullable but initialised with null!, so code must not assume an address object
    /// is present unless it was assigned.
    /// </summary>
    public Adressen.AdrAdressen AdresseRechnung { get; set; } = null!;

    /// <summary>
    /// Null means no billing contact is linked, independent of whether AnsprechpartnerRechnung is
    /// set.
    /// </summary>
    public long? AnsprechpartnerIdRechnung { get; set; }

    public Adressen.AdrAnsprechpartner AnsprechpartnerRechnung { get; set; } = null!;

    public string? Selekt { get; set; }

    public string? ZuProjNr { get; set; }

    public string? Rufname { get; set; }

    /// <summary>
    /// Projekt bei dem die (Neu)Anlagen entstanden sind
    /// </summary>
    public string? EntstandenAusProjNr { get; set; }

    /// <summary>
    /// Ansprechzeiten des Objekts (lt. Bauherr)
    /// </summary>
    public string? Ansprechzeiten { get; set; }

    /// <summary>
    /// Ansprechpartner für Monteure (etc). Textueller Eintrag
    /// </summary>
    public string? AnsprechpartnerVorOrt { get; set; }

    /// <summary>
    /// Position des Ansprechpartner für Monteure (etc)
    /// </summary>
    public string? PositionAnsprechpartner { get; set; }

    /// <summary>
    /// Telefonnummer des Ansprechpartners für Monteure (etc)
    /// </summary>
    public string? RufnummerAnsprechpartner { get; set; }

    /// <summary>
    /// Organisation für die Baustelle (z.B.: Zeitplan, Koordinator, Verantwortliche); dient auch der Eigenchecklistenerstellung und hygienischen TÜV
    /// </summary>
    public string? Organisation { get; set; }

    /// <summary>
    /// Anmerkungen zu Sonderpreise, Lohnarten, Bemerkungen für Monteure, etc
    /// </summary>
    public string? ZuBeachten { get; set; }

    /// <summary>
    /// Gibt an, ob die Hauptadresse aktuell bearbeitet und somit gelockt wird
    /// </summary>
    public string? LockUser { get; set; }

    /// <summary>
    /// Gibt an, seit wann die Hauptadresse bearbeitet wird bzw. zuletzt bearbeitet wurde
    /// </summary>
    public DateTime? LockDate { get; set; }

    /// <summary>
    /// Soll in der Rechnung als Teil des Konditionstextes ausgedruckt werden (fremder DB-Verweis, kann angelegt, aber nicht geändert oder gelöscht werden)
    /// </summary>
    public int? Kondition { get; set; }
}
