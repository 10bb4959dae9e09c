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
    Beendet = 6
}
