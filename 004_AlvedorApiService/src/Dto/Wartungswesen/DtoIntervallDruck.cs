/*
 * Holds one interval flattened for printing, with installation, address and interval fields side
 * by side as scalars. A few nested objects sit next to them: DtoAdresse, DtoTermin and
 * DtoAnlageIntervall. The constructor starts the three collections empty, so a reader can
 * enumerate them directly. Verknuepfte holds further DtoIntervallDruck instances of the same
 * shape, so print objects can nest. Each child again starts with its own empty collections, and
 * nothing here limits the depth of that nesting.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoIntervallDruck
{
    public DtoIntervallDruck()
    {
        // The property is assigned a HashSet but exposed as IEnumerable. Callers can read it, but
        // to change it they must assign a whole new sequence.
        Verknuepfte = new HashSet<DtoIntervallDruck>();
        IntervalleVertragsPostionen = new HashSet<DtoIntervallVertragsposition>();
        IntervalleInfotexte = new HashSet<DtoIntervallInfotext>();
    }

    // Anlagen
    public string AnlagenBezeichnung { get; set; }
    public string AnlagenBemerkung { get; set; }
    public string AnlagenOrt { get; set; }

    //Adressen
    public string AnlagenAdresseAnlageKuerzel { get; set; }
    /// <summary>
    /// Only the contact id is held here; the address object for the same role comes separately in
    /// AnlagenAdresseAnlage.
    /// </summary>
    public long? AnlagenAdresseAnlageAnsprechpartnerId { get; set; }
    public DtoAdresse AnlagenAdresseAnlage { get; set; }

    public string AnlagenAdresseStrasse { get; set; }
    public string AnlagenAdressePlz { get; set; }
    public string AnlagenAdresseOrt { get; set; }
    public string AnlagenAdresseRechnungKuerzel { get; set; }
    public long? AnlagenAdresseRechnungAnsprechpartnerId { get; set; }
    public string AnlagenAdresseHausmeisterKuerzel { get; set; }
    public string AnlagenAdresseHausverwalterKuerzel { get; set; }
    public string AnlagenAdresseEigentuemerKuerzel { get; set; }
    /// <summary>
    /// The owner role has its street, postcode and town flattened here. Hausmeister, Hausverwalter,
    /// Mieter and Paechter carry only a Kuerzel.
    /// </summary>
    public string EigentuemerAdresseStrasse { get; set; }
    public string EigentuemerAdressePlz { get; set; }
    public string EigentuemerAdresseOrt { get; set; }
    public string AnlagenAdresseMieterKuerzel { get; set; }
    public string AnlagenAdressePaechterKuerzel { get; set; }
    public string AnlagenSelekt { get; set; }

    public string AnlagenBrennstoffart { get; set; }
    public string AnlagenMonteur { get; set; }
    public string AnlagenAbteilung { get; set; }
    /// <summary>
    /// This is nullable, unlike Abteilungsnummer in DtoSearchResultWartungBase, so a missing
    /// department number stays null here rather than reading 0.
    /// </summary>
    public int? AnlagenAbteilungsnummer { get; set; }



    public int? Id { get; set; }

    public string AnlagenNummer { get; set; }

    public string Infotext { get; set; }

    public int? MonatKw { get; set; }

    public int? WartungsJahr { get; set; }

    public int? Intervall { get; set; }

    public IntervallArt? IntervallArt { get; set; }

    public string Selekt { get; set; }
    public string Kategorie { get; set; }
    public int? MontStrgTermine { get; set; }

    public DtoTermin Termin { get; set; }

    public string HauptMonteur { get; set; }
    public decimal Planstunden { get; set; }
    public string Qualifikation { get; set; }
    public string NachunternehmerAdrKuerzel { get; set; }
    public DateTime? NaechsteWartungFaelligAm { get; set; }
    public DtoAnlageIntervall WartungAnlage { get; set; }
    /// <summary>
    /// TerminStart is independent of Termin, so it can be set and printed even when Termin is null.
    /// </summary>
    public DateTime? TerminStart { get; set; }



    public string NachUnternehmerLeistungstext { get; set; }

    public string NachUnternehmerKonditionstext { get; set; }


    public string InfoFuerMonteur { get; set; }

    public string Benutzerfeld1 { get; set; }

    public string Benutzerfeld2 { get; set; }

    public string Benutzerfeld3 { get; set; }

    public string Benutzerfeld4 { get; set; }

    public string Benutzerfeld5 { get; set; }

    public string Benutzerfeld6 { get; set; }

    public string Benutzerfeld7 { get; set; }

    public string Benutzerfeld8 { get; set; }

    public string Benutzerfeld9 { get; set; }

    public string Benutzerfeld10 { get; set; }

    public string Benutzerfeld11 { get; set; }

    public string Benutzerfeld12 { get; set; }

    public string Benutzerfeld13 { get; set; }

    public string Benutzerfeld14 { get; set; }

    public string Benutzerfeld15 { get; set; }

    public string Benutzerfeld16 { get; set; }

    public string Benutzerfeld17 { get; set; }

    public string Benutzerfeld18 { get; set; }

    public string Benutzerfeld19 { get; set; }

    public string Benutzerfeld20 { get; set; }

    public int? LinkId { get; set; }
    public string Detailbeschreibung { get; set; }

    /// <summary>
    /// This has three states (null, false and true). DtoPhysicalAnlageBase and
    /// DtoSearchResultWartung use a plain bool for the same name, which defaults to false.
    /// </summary>
    public bool? AktiverVertragVorhanden { get; set; }
    public string GruppenanlageNummer { get; set; }
    public string ZuProjNr { get; set; }

    public IEnumerable<DtoIntervallDruck> Verknuepfte { get; set; }

    public ICollection<DtoIntervallVertragsposition> IntervalleVertragsPostionen { get; set; }

    public ICollection<DtoIntervallInfotext> IntervalleInfotexte { get; set; }
}
