/*
 * Builds new-appointment push notifications. For each registered user it looks up the
 * corresponding participant, loads ids of appointments due for follow-up at exactly the given
 * timestamp, and maps each id to a notification addressed to that user alone. Notifications from
 * all users are gathered in one list and passed to VerdichteBenachrichtigungen before being
 * returned.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Service.Dto.Push;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Enums.Push;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Services.Push.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;

namespace Alvedor.Api.Service.Services.Push;

internal class TerminNotificationService : NotificationServiceBase, ITerminNotificationService
{
  private readonly ITerminService _terminService;

  public TerminNotificationService(ILogger<TerminNotificationService> logger, IAlvedorContext ctx, ITerminService terminService)
    : base(logger, ctx)
  {
    _terminService = terminService;
  }

  /// <summary>
  /// Liefert eindeutige Benachrichtigungen (DtoNotificationInfos) zu Terminen mit Wiedervorlage zum angegebenen Zeitpunkt.
  /// </summary>
  /// <param name="timestamp">Verarbeitungszeitpunkt (Wiedervorlagezeitpunkt der Termine)</param>
  /// <returns>Verdichtete Benachrichtigungen</returns>
  public async Task<IEnumerable<DtoNotificationInfo<int>>> GetTerminNotificationsAsync(DateTime timestamp)
  {
    Logger.LogTrace("{Method} ({timestamp})", nameof(GetTerminNotificationsAsync), timestamp);

    var registierteBenutzer = await LoadRegistierteBenutzerkuerzelAsync();
    var termine = new List<DtoNotificationInfo<int>>();
    foreach (var benutzer in registierteBenutzer)
    {
      // One participant lookup per registered user; its PersNr may be empty, which changes the
      // filter in LoadTermineZumZeitpunktAsync.
      var korrTeilnehmer = await _terminService.GetTeilnehmerKorrespondierendAsync(benutzer, Persart.Person);
      var benKz = benutzer;
      // The same appointment id can appear here once for each user who sees it.
      var neueTermine = (await LoadTermineZumZeitpunktAsync(timestamp, korrTeilnehmer, benutzer))
        .Select(id => new DtoNotificationInfo<int> { Id = id, Empfaenger = [benKz], MessageType = MessageType.NeuerTermin });

      termine.AddRange(neueTermine);
    }

    return VerdichteBenachrichtigungen(termine, MessageType.NeuerTermin);
  }

  private async Task<List<int>> LoadTermineZumZeitpunktAsync(DateTime timestamp, DtoTerminTeilnehmer korrTeilnehmer, string benutzer)
  {
    Logger.LogTrace("{Method} ({timestamp}, {korrTeilnehmer}, {benutzer})", nameof(LoadTermineZumZeitpunktAsync), timestamp, korrTeilnehmer, benutzer);

    // The follow-up date is compared by equality, so only appointments stored with exactly this
    // timestamp match.
    return await Ctx.MontStrgTermine
              // WV-Flag ist gesetzt (Wiedervorlage)
              .Where(t => t.WV == true && t.WVDatum == timestamp)
              .WhereIstTerminTeilnehmerUndKorrespondierend(!string.IsNullOrEmpty(korrTeilnehmer.PersNr), benutzer, Persart.Person, korrTeilnehmer.PersNr, korrTeilnehmer.PersArt)
              .Select(t => t.TerminId)
              .ToListAsync();
  }
}
