/*
 * An abstract base that adds address roles, site data and extra info to DtoAnlageBase; only
 * subclasses can be created. Each of six roles uses the same triple: a DtoAdresse, a long? contact
 * id and a DtoAnsprechpartnerBase. All three are nullable, and this class does not keep them in
 * step. AktiverVertragVorhanden is a plain bool that reads false when unset.
 */
using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public abstract class DtoPhysicalAnlageBase : DtoAnlageBase
{
    // Adresse
    public DtoAdresse? AdresseAnlage { get; set; }
    public long? AnsprechpartnerIdAnlage { get; set; }
    /// <summary>
    /// AnlagenOrt stands apart from AnlagenStadt below, and the class sets neither from the other.
    /// </summary>
    public string? AnlagenOrt { get; set; }
    public DtoAnsprechpartnerBase? AnsprechpartnerAnlage { get; set; }
    public DtoAdresse? AdresseHausmeister { get; set; }
    public long? AnsprechpartnerIdHausmeister { get; set; }
    public DtoAnsprechpartnerBase? AnsprechpartnerHausmeister { get; set; }
    public DtoAdresse? AdresseHausverwalter { get; set; }
    public long? AnsprechpartnerIdHausverwalter { get; set; }
    public DtoAnsprechpartnerBase? AnsprechpartnerHausverwalter { get; set; }
    public DtoAdresse? AdresseMieter { get; set; }
    public long? AnsprechpartnerIdMieter { get; set; }
    public DtoAnsprechpartnerBase? AnsprechpartnerMieter { get; set; }
    public DtoAdresse? AdressePaechter { get; set; }
    public long? AnsprechpartnerIdPaechter { get; set; }
    public DtoAnsprechpartnerBase? AnsprechpartnerPaechter { get; set; }
    public DtoAdresse? AdresseLeistungsempfaenger { get; set; }
    public long? AnsprechpartnerIdLeistungsempfaenger { get; set; }
    public DtoAnsprechpartnerBase? AnsprechpartnerLeistungsempfaenger { get; set; }
    public string? Qualifikation { get; set; }

    // Standort
    public string? AnlagenStrasse { get; set; }
    public string? AnlagenPlz { get; set; }
    public string? AnlagenStadt { get; set; }
    /// <summary>
    /// The coordinates are held as one string, and this class does not fix their format.
    /// </summary>
    public string? Geokoordinaten { get; set; }
    public string? EmailAdresse { get; set; }
    public string? Parkmoeglichkeiten { get; set; }
    public string? ZugangHaupteingang { get; set; }
    public string? ZugangTechnikraeume { get; set; }
    public string? Schluesselnummer { get; set; }


    // Zusatzinfos
    public bool AktiverVertragVorhanden { get; set; }
    /// <summary>
    /// AntrittPrioritaetId is nullable, so an absent priority is null rather than 0.
    /// </summary>
    public int? AntrittPrioritaetId { get; set; }
    public string? Zusatzartikel { get; set; }
}
