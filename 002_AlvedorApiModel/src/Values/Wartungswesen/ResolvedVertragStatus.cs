/*
 * Short-backed statuses from Unbekannt -1 to Beendet 6, extended by AngebotLiegtVor 7 and
 * VertragAnPartnerGesendet 8; every remaining name aliases one of these.
 */
namespace Alvedor.Api.Model.Values.Wartungswesen;
 
public enum ResolvedVertragStatus : short
{
    Unbekannt = -1,
    Entwurf = 0,
    Angebot = 1,
    AngebotAbgelehnt = 2,
    NochNichtAktiv = 3,
    Aktiv = 4,
    WirdBeendet = 5,
    Beendet = 6,
    // Namen der Aufrufer (004): Vertragsstatus der Wartungsverträge (DtoVertragBase, WartungExtensions, VertragStatusHelper)
    AngebotLiegtVor = 7,
    VertragAnPartnerGesendet = 8,
    VertragNochNichtGestartet = NochNichtAktiv,
    AktiverVertrag = Aktiv,
    VertragAuslaufend = WirdBeendet,
    VertragAbgelaufen = Beendet,
    INVALID_UNKNOWN_STATE = Unbekannt,
    OPENED = Entwurf,
    CREATED = Angebot,
    /// <summary>
    /// CONFIRMED maps to 8, while CREATED maps to Angebot (1), so the two remain distinct values.
    /// </summary>
    CONFIRMED = VertragAnPartnerGesendet,
    PENDING = NochNichtAktiv,
    ACTIVE = Aktiv,
    TERMINATED = WirdBeendet,
    EXPIRED = Beendet,
}
