namespace Alvedor.Api.Service.Enums.Core;
/// <summary>
/// Repräsentiert die von diesem Api-Dienst unterstützten Clients.
/// </summary>
public enum ClientType
{
    /// <summary>
    /// Der blaue Schriftzug auf der Login-Seite.
    /// </summary>
    bnApp = 0,
    /// <summary>
    /// Der blaue Schriftzug auf der Login-Seite für den mobilen Monteur
    /// </summary>
    MobilerMonteur = 1,
    /// <summary>
    /// Der blaue Schriftzug auf der Login-Seite für den mobilen Monteur v2
    /// </summary>
    bnAppV2 = 2,
    /// <summary>
    /// Ältere Clients: Updates nach dem alten Verfahren (Versionsabfrage beim Lizenz-Relay).
    /// </summary>
    LegacyClient = 3
}
