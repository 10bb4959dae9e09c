using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Wartungswesen;

/// <summary>
/// Abstract base for plants with a physical site. The site and each role (Hausmeister,
/// Hausverwalter, Mieter, Paechter, Leistungsempfaenger) follow the same four-part pattern: a
/// Kuerzel string, an AdrAdressen navigation, a nullable contact id and an AdrAnsprechpartner
/// navigation. A new role needs all four members. The Kuerzel strings are string? with a null!
/// initializer, so they simply start as null. The address and contact navigations are declared
/// non-nullable but also start as null. Read them only after they are loaded or assigned. A null
/// contact id leaves no contact to load, so its navigation then stays null.
/// </summary>
public abstract class PhysicalAnlageBase : AnlageBase
{
    /// <summary>
    /// Kuerzel zur Adresse des Anlagenstandorts 
    /// </summary>
    public string? AdresseAnlageKuerzel { get; set; } = null!;

    /// <summary>
    /// Adresse des Anlagenstandorts  
    /// </summary>
    public AdrAdressen AdresseAnlage { get; set; } = null!;

    /// <summary>
    /// Ansprechpartner am Anlagenstandort
    /// </summary>
    public long? AnsprechpartnerIdAnlage { get; set; }

    /// <summary>
    /// Ortsbezeichner des Anlagenstandorts in kurzform
    /// </summary>
    public string? AnlagenOrt { get; set; }

    /// <summary>
    /// Ansprechpartner am Anlagenstandort
    /// </summary>
    public AdrAnsprechpartner AnsprechpartnerAnlage { get; set; } = null!;


    // HAUSMEISTER

    /// <summary>
    /// Kuerzel zur Anlagenadresse des Hausmeisters
    /// </summary>
    public string? AdresseHausmeisterKuerzel { get; set; } = null!;

    /// <summary>
    /// Anlagenadresse des Hausmeisters (Verweis aus tblAdressen) (tblWartung_Anlagen.AdrNr_Hausmeister = tblAdressen.AdrNr)
    /// </summary>
    public AdrAdressen AdresseHausmeister { get; set; } = null!;

    /// <summary>
    /// Ansprechpartner zum Hausmeister
    /// </summary>
    public long? AnsprechpartnerIdHausmeister { get; set; }

    /// <summary>
    /// Ansprechpartner zum Hausmeister
    /// </summary>
    public AdrAnsprechpartner AnsprechpartnerHausmeister { get; set; } = null!;

    // HAUSVERWALTER

    /// <summary>
    /// Kuerzel zur Anlagenadresse des Hausverwalters
    /// </summary>
    public string? AdresseHausverwalterKuerzel { get; set; } = null!;

    /// <summary>
    /// Adresse der Anlage des Hausverwalters (Verweis aus tblAdressen) (tblWartung_Anlagen.AdrNr_Hausverwalter = tblAdressen.AdrNr)
    /// </summary>
    public AdrAdressen AdresseHausverwalter { get; set; } = null!;

    /// <summary>
    /// Ansprechpartner zum Hausverwalter
    /// </summary>
    public long? AnsprechpartnerIdHausverwalter { get; set; }

    /// <summary>
    /// Ansprechpartner zum Hausverwalter
    /// </summary>
    public AdrAnsprechpartner AnsprechpartnerHausverwalter { get; set; } = null!;

    //MIETER

    /// <summary>
    /// Kuerzel zur Anlagenadresse des Mieters
    /// </summary>
    public string? AdresseMieterKuerzel { get; set; } = null!;

    /// <summary>
    /// Adresse der Anlage des Mieters (Verweis aus tblAdressen) (tblWartung_Anlagen.AdrNr_Mieter = tblAdressen.AdrNr)
    /// </summary>
    public AdrAdressen AdresseMieter { get; set; } = null!;

    /// <summary>
    /// Ansprechpartner zum Mieter
    /// </summary>
    public long? AnsprechpartnerIdMieter { get; set; }

    /// <summary>
    /// Ansprechpartner zum Mieter
    /// </summary>
    public AdrAnsprechpartner AnsprechpartnerMieter { get; set; } = null!;

    // PAECHTER

    /// <summary>
    /// Kuerzel zur Anlagenadresse des Paechters
    /// </summary>
    public string? AdressePaechterKuerzel { get; set; } = null!;

    /// <summary>
    /// Adresse der Anlage des Paechters (Verweis aus tblAdressen) (tblWartung_Anlagen.AdrNr_Paechter = tblAdressen.AdrNr)
    /// </summary>
    public AdrAdressen AdressePaechter { get; set; } = null!;

    /// <summary>
    /// Ansprechpartner zum Paechter
    /// </summary>
    public long? AnsprechpartnerIdPaechter { get; set; }

    /// <summary>
    /// Ansprechpartner zum Paechter
    /// </summary>
    public AdrAnsprechpartner AnsprechpartnerPaechter { get; set; } = null!;

    // LEISTUNGSEMPFAENGER

    /// <summary>
    /// Kuerzel zur Anlagenadresse des Leistungsempfaengers
    /// </summary>
    public string? AdresseLeistungsempfaengerKuerzel { get; set; } = null!;

    /// <summary>
    /// Adresse der Anlage des Leistungsempfaengers (Verweis aus tblAdressen) (tblWartung_Anlagen.AdrNr_Leistungsempfaenger = tblAdressen.AdrNr)
    /// </summary>
    public AdrAdressen AdresseLeistungsempfaenger { get; set; } = null!;

    /// <summary>
    /// Ansprechpartner Leistungsempfaengers
    /// </summary>
    public long? AnsprechpartnerIdLeistungsempfaenger { get; set; }

    /// <summary>
    /// Ansprechpartner Leistungsempfaengers
    /// </summary>
    public AdrAnsprechpartner AnsprechpartnerLeistungsempfaenger { get; set; } = null!;

    /// <summary>
    /// Qualifikation des Monteurs
    /// </summary>
    public string? Qualifikation { get; set; }

    /// <summary>
    /// Straße des Standorts der Anlage
    /// </summary>
    public string? AnlagenStrasse { get; set; }

    /// <summary>
    /// Postleitzahl des Standorts der Anlage
    /// </summary>
    public string? AnlagenPlz { get; set; }

    /// <summary>
    /// Ort des Standorts der Anlage
    /// </summary>
    public string? AnlagenStadt { get; set; }

    /// <summary>
    /// Geokoordinaten der Anlage
    /// </summary>
    public string? Geokoordinaten { get; set; }

    /// <summary>
    /// Emailadresse des Ansprechpartners in der Adresszuordnung, wenn keiner vorhanden wird Eigentümer angezeigt
    /// </summary>
    public string? EmailAdresse { get; set; }

    /// <summary>
    /// Parkmoeglichkeiten am Ort der Anlage
    /// </summary>
    public string? Parkmoeglichkeiten { get; set; }

    /// <summary>
    /// Zugang des Standorts der Anlage am Haupteingang
    /// </summary>
    public string? ZugangHaupteingang { get; set; }

    /// <summary>
    /// Zugangsbeschreibung des Standorts der Anlage bei Technikräumen
    /// </summary>
    public string? ZugangTechnikraeume { get; set; }

    /// <summary>
    /// Schluesselnummer des Standorts der Anlage
    /// </summary>
    public string? Schluesselnummer { get; set; }

    /// <summary>
    /// A nullable int that matches the int Id of WartungAntrittPrioritaet. Null means no priority
    /// is assigned.
    /// </summary>
    public int? AntrittPrioritaetId { get; set; }

    /// <summary>
    /// The only navigation in this class declared nullable. Check it for null before you read Farbe
    /// or Beschreibung.
    /// </summary>
    public WartungAntrittPrioritaet? AntrittPrioritaet { get; set; }

    /// <summary>
    /// Zusatzartikel im Portal hinzufügen
    /// </summary>
    public string? Zusatzartikel { get; set; }
}
