namespace Alvedor.Api.Service.Services.Push;

/// <summary>
/// Die beim letzten Lauf bekannten Aufträge: Mandant → Benutzer → Montageauftragsnummern (eine Instanz für den Dienst).
/// </summary>
internal class AuftragNotificationDiffList
{
    /// <summary>
    /// Kept only in memory, so after a restart every current order counts as new again.
    /// </summary>
    public Dictionary<string, Dictionary<string, List<string>>> AktuelleAuftraege { get; } = new();
}
