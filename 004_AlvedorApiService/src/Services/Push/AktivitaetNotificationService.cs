using Alvedor.Api.Model;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Push;
using Alvedor.Api.Service.Enums.Push;
using Alvedor.Api.Service.Services.Push.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Push;

/// <summary>
/// Dienst zur Benachrichtigung bei Aktivitäten, deren Wiedervorlage für einen zuständigen, registrierten Benutzer fällig wird
/// </summary>
internal class AktivitaetNotificationService : NotificationServiceBase, IAktivitaetNotificationService
{
    /// <summary>
    /// Die beim letzten Lauf fälligen Aktivitäten --> Differenzliste (Single Instance)
    /// </summary>
    private readonly AktivitaetNotificationDiffList _diffList;

    public AktivitaetNotificationService(ILogger<AktivitaetNotificationService> logger, IAlvedorContext ctx, AktivitaetNotificationDiffList diffList)
        : base(logger, ctx)
    {
        _diffList = diffList;
    }

    /// <summary>
    /// Aktivitäten, die seit dem letzten Lauf für einen registrierten Benutzer fällig (Wiedervorlage bis <paramref name="timestamp"/>,
    /// vom Benutzer nicht erledigt, Aktivität nicht erledigt) geworden sind; beim ersten Lauf eines Benutzers alle fälligen.
    /// </summary>
    public async Task<IEnumerable<DtoNotificationInfo<int>>> GetAktivitaetNotificationsAsync(DateTime timestamp)
    {
        Logger.LogTrace("{Method} ({timestamp})", nameof(GetAktivitaetNotificationsAsync), timestamp);

        // Users who are no longer registered are dropped first. If they register again, their next
        // run counts as a first run and reports every due activity.
        var registrierteBenutzer = await LoadRegistierteBenutzerkuerzelAsync();
        foreach (var benutzer in _diffList.AktuelleAktivitaeten.Keys.Where(b => !registrierteBenutzer.Contains(b)).ToList())
            _diffList.AktuelleAktivitaeten.Remove(benutzer);

        var benachrichtigungen = new List<DtoNotificationInfo<int>>();
        foreach (var benutzer in registrierteBenutzer)
        {
            // Ok != true also keeps rows where Ok is null. Distinct is needed because one activity
            // can have several rows for the same user.
            var faellige = await Ctx.WflowUsers
                .Where(u => u.BenutzerId == benutzer && u.AktivitaetenId != null && u.Ok != true && u.DatumWiederVorlage <= timestamp)
                .Where(u => u.Aktivitaet.Status != AktivitaetStatus.Erledigt)
                .Select(u => u.AktivitaetenId.Value)
                .Distinct()
                .ToListAsync();

            var bisher = _diffList.AktuelleAktivitaeten.GetValueOrDefault(benutzer) ?? [];
            // Only ids that were not due at the last run are reported. Example: last run stored
            // [1, 2] and now [2, 3] is due, so only 3 is reported.
            benachrichtigungen.AddRange(faellige.Except(bisher).Select(id => new DtoNotificationInfo<int>
            {
                Id = id,
                Empfaenger = [benutzer],
                MessageType = MessageType.NeueAktivitaet
            }));
            // The stored list is replaced, not merged. An activity that drops out of the due set
            // and later returns is reported again.
            _diffList.AktuelleAktivitaeten[benutzer] = faellige;
        }

        return VerdichteBenachrichtigungen(benachrichtigungen, MessageType.NeueAktivitaet);
    }
}
