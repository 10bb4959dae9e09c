/*
 * A search hit that adds flattened address, location, user field and scheduling columns to
 * DtoSearchResultWartungBase, all held as display values.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoSearchResultWartung : DtoSearchResultWartungBase
{
    /// <summary>
    /// This is a plain string here, whereas DtoPhysicalAnlageBase holds the same role as a
    /// DtoAdresse object.
    /// </summary>
    public string AdresseLeistungsempfaenger { get; set; }
    public string AnlagenStrasse { get; set; }
    public string AnlagenPlz { get; set; }
    public string AnlagenOrt { get; set; }

    public string Rufname { get; set; }

    public string Hauptmonteur { get; set; }

    public string Parent { get; set; }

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

    /// <summary>
    /// The date and the free-text info below are separate columns, and nothing here derives one
    /// from the other.
    /// </summary>
    public DateTime? NaechsteWartungFaelligAm { get; set; }

    public string NaechsteWartungInfo { get; set; }

    public DateTime? LetzteAenderungAm { get; set; }

    public string LetzteAenderungDurch { get; set; }

    /// <summary>
    /// This is a plain bool, so an unset flag reads false.
    /// </summary>
    public bool AktiverVertragVorhanden { get; set; }

    public string NaechsterEinsatzInfos { get; set; }

    /// <summary>
    /// This is nullable, so it can be absent, unlike the non-nullable Abteilungsnummer in the base
    /// class.
    /// </summary>
    public int? NaechsterEinsatzAusfuehrenBei { get; set; }
}
