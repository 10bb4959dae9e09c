/*
 * Data-only record with an int key, many nullable scalar fields, two optional reference objects
 * and three child collections; the constructor is its only logic. The constructor gives
 * Aktivitaeten, Buchungen and Zahlungen each an empty HashSet, so a new instance can take Add
 * calls without a null check. The setters still accept null. Status is held in three nullable enum
 * fields and, separately, in the nullable int EingangsrechnungsStatus. Nothing in this class keeps
 * these four status values in step.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Values.Eingangsrechnungsbuch;

namespace Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;

public class RebEinRechnung
{
    /// <summary>
    /// HashSet keeps one entry per equal element. RebBuchung and RebZahlung override no Equals, so
    /// for them adding the same object twice leaves a single entry, while two distinct objects with
    /// identical values both stay.
    /// </summary>
    public RebEinRechnung()
    {
        Aktivitaeten = new HashSet<WflowAktivitaetenEingangsrechnung>();
        Buchungen = new HashSet<RebBuchung>();
        Zahlungen = new HashSet<RebZahlung>();
    }





    public int EingangsrechnungId { get; set; }
    /// <summary>
    /// AdrNrGes and the Adresse reference below are independent properties, so either can be null
    /// while the other is set.
    /// </summary>
    public string? AdrNrGes { get; set; }
    public AdrAdressen? Adresse { get; set; }
    public int? EingangsrechnungsStatus { get; set; }
    public int? Kreditor { get; set; }
    public string? Konto { get; set; }
    public string? UserId { get; set; }
    public string? ErNummer { get; set; }
    public string? Bezeichnung { get; set; }
    public string? RENr { get; set; }
    public DateTime? REDatum { get; set; }
    public DateTime? Eingangsdatum { get; set; }
    public DateTime? Valutadatum { get; set; }
    /// <summary>
    /// Netto, Mwst and Brutto are stored as given. Netto 100 and Mwst 19 do not make Brutto 119
    /// here.
    /// </summary>
    public decimal? Netto { get; set; }
    public int? MwstId { get; set; }
    public decimal? Mwst { get; set; }
    public decimal? Brutto { get; set; }
    /// <summary>
    /// SkontoPrz is a double, while Skonto and Skontobasis are decimal, so deriving one from
    /// another needs a cast.
    /// </summary>
    public double? SkontoPrz { get; set; }
    public decimal? Skonto { get; set; }
    public DateTime? Skontodatum { get; set; }
    public DateTime? Nettofaelligkeit { get; set; }
    public decimal? Korrekturbetrag { get; set; }
    public int? DbErloesgruppe { get; set; }
    /// <summary>
    /// Abteilung and DbErloesgruppe are separate properties; setting one leaves the other
    /// unchanged.
    /// </summary>
    public ErlGrp? Abteilung { get; set; }
    public string? Kostenstelle { get; set; }
    public short? Kostenart { get; set; }
    public string? FibuUebgBenutzer { get; set; }
    public DateTime? FibuUebgDatum { get; set; }
    public string? BuchungBenutzer { get; set; }
    public DateTime? BuchungDatum { get; set; }
    public bool? KeineZahlungen { get; set; }
    public string? KeineZahlungenBenutzer { get; set; }
    public DateTime? KeineZahlungenDatum { get; set; }
    public bool? AbbuchungErstellt { get; set; }
    public DateTime? AbbuchungDatum { get; set; }
    public string? AbbuchungBenutzer { get; set; }
    public bool? Freigabe { get; set; }
    public string? FreigabeBenutzer { get; set; }
    public DateTime? FreigabeDatum { get; set; }
    public string? LBearbeitungBenutzer { get; set; }
    public DateTime? LBearbeitungDatum { get; set; }
    public string? Erfasser { get; set; }
    public short? RechTyp { get; set; }
    public string? LogHinweise { get; set; }
    public DateTime? TechPruefungAm { get; set; }
    public string? TechPruefungDurch { get; set; }
    public DateTime? WeiterberechnungDebitorAm { get; set; }
    public string? WeiterberechnungDebitorDurch { get; set; }
    public bool? WeiterberechnungDebitor { get; set; }
    public bool? PrivateEr { get; set; }
    public decimal? Skontobasis { get; set; }
    public RechnungStatus? Rechnungsstatus { get; set; }
    public BuchungStatus? Buchungsstatus { get; set; }
    public ZahlungStatus? Zahlungsstatus { get; set; }
    public short? Herkunft { get; set; }



    /// <summary>
    /// Assigning null here undoes the constructor's empty default, so readers of a loaded instance
    /// should still check for null.
    /// </summary>
    public ICollection<WflowAktivitaetenEingangsrechnung>? Aktivitaeten { get; set; }
    public ICollection<RebBuchung>? Buchungen { get; set; }
    public ICollection<RebZahlung>? Zahlungen { get; set; }

}
