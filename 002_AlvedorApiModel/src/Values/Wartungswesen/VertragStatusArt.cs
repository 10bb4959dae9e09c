/*
 * Short-backed; only DynamischZuBerechnen (-1) and AngebotAbgelehnt (2) lack Obsolete, and the
 * aliases below reuse the same numbers, e.g. AngebotLiegtVor and VertragAnPartnerGesendet both
 * equal 1.
 */
namespace Alvedor.Api.Model.Values.Wartungswesen;

public enum VertragStatusArt : short
{
    DynamischZuBerechnen = -1,
    [Obsolete]
    Vertragsentwurf = 0,
    [Obsolete]
    Vertragsangebot = 1,
    AngebotAbgelehnt = 2,
    [Obsolete]
    VertragAktiv = 3,
    [Obsolete]
    VertragGekuendigt =4,
    [Obsolete]
    VertragBeendet = 5,
    [Obsolete]
    Ersatzangebot = 6,
    // Namen der Aufrufer (004) für die gespeicherten Werte oben
    Offen = Vertragsentwurf,
    AngebotLiegtVor = Vertragsangebot,
    VertragAnPartnerGesendet = Vertragsangebot,
    VertragAuslaufend = VertragGekuendigt,
    VertragAbgelaufen = VertragBeendet,
    /// <summary>
    /// Storniert shares 2 with AngebotAbgelehnt, unlike the AngebotLiegtVor value 7 in
    /// ResolvedVertragStatus.
    /// </summary>
    Storniert = AngebotAbgelehnt,
}
