namespace Alvedor.Api.Service.Services.Push;

/// <summary>
/// Die beim letzten Lauf fälligen Aktivitäten: Benutzer → Aktivitäten-Ids (eine Instanz für den Dienst).
/// </summary>
internal class AktivitaetNotificationDiffList
{
    /// <summary>
    /// Kept only in memory, so after a restart every due activity counts as new again.
    /// </summary>
    public Dictionary<string, List<int>> AktuelleAktivitaeten { get; } = new();
}
