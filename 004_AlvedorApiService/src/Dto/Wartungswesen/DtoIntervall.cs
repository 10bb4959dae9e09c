/*
 * Carries one interval record between the service layer and its callers as a plain property bag
 * with no behaviour. The constructor gives each new instance empty Ebene and Gruppe objects and
 * four empty HashSet collections, so a freshly built object can be walked or added to without null
 * checks. Setters can still replace any of them with null. Scalar keys sit beside the matching
 * nested objects, such as EbeneId with Ebene and GruppeId with Gruppe, and nothing in the class
 * keeps each pair in step.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoIntervall
{
    public DtoIntervall()
    {
        Ebene = new DtoGeraetEbene();
        Gruppe = new DtoGeraetGruppe();
        Blockartikel = new HashSet<DtoBlockartikel>();
        // DtoIntervalleGeraete, DtoIntervallInfotext and DtoIntervallVertragsposition define no
        // Equals or GetHashCode, so these sets compare by reference. Two instances with equal
        // fields both stay in the set.
        IntervalleGeraete = new HashSet<DtoIntervalleGeraete>();
        IntervalleInfotexte = new HashSet<DtoIntervallInfotext>();
        IntervalleVertragsPostionen = new HashSet<DtoIntervallVertragsposition>();
    }

    public int? Id { get; set; }

    public string? AnlagenNummer { get; set; }

    public string? Infotext { get; set; }

    public int? MonatKw { get; set; }

    public int? WartungsJahr { get; set; }

    /// <summary>
    /// This property is spelled Interval here but Intervall in DtoIntervallDruck, so a copy matched
    /// by property name leaves it unpaired.
    /// </summary>
    public int? Interval { get; set; }

    public IntervallArt? IntervallArt { get; set; }

    public string? Selekt { get; set; }

    public int? EbeneId { get; set; }

    public int? GruppeId { get; set; }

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

    public DateTime? ErfasstDatum { get; set; }

    public string? ErfasstUser { get; set; }

    public DateTime? GeaendertDatum { get; set; }

    public string? GeaendertUser { get; set; }

    public string? Kategorie { get; set; }

    public int? MontStrgTermine { get; set; }

    public DtoTermin? Termin { get; set; }

    public ICollection<DtoBlockartikel> Blockartikel { get; set; }

    public ICollection<DtoIntervalleGeraete> IntervalleGeraete { get; set; }

    public ICollection<DtoIntervallInfotext> IntervalleInfotexte { get; set; }

    public ICollection<DtoIntervallVertragsposition> IntervalleVertragsPostionen { get; set; }

    public DtoGeraetEbene Ebene { get; set; }

    public DtoGeraetGruppe Gruppe { get; set; }

    public int? LinkId { get; set; }

    /// <summary>
    /// The null! initializer only silences the nullable warning; the value is null until something
    /// assigns it.
    /// </summary>
    public string HauptMonteur { get; set; } = null!;

    /// <summary>
    /// This is a non-nullable decimal, so an unset value reads as 0 and cannot be told apart from
    /// zero planned hours.
    /// </summary>
    public decimal Planstunden { get; set; }

    public string Qualifikation { get; set; } = null!;

    public string NachunternehmerAdrKuerzel { get; set; } = null!;

    public string NachUnternehmerLeistungstext { get; set; } = null!;

    public string NachUnternehmerKonditionstext { get; set; } = null!;

    public DateTime? NaechsteWartungFaelligAm { get; set; }

    public string InfoFuerMonteur { get; set; }

    public string Detailbeschreibung { get; set; }

    public DtoAnlageIntervall WartungAnlage { get; set; }
}
