/*
 * Writes journal entries for an assembly order into the MontJournMobLog set, each holding the
 * signed-in user's login short name, a timestamp, a text and a before/after mobile status. Both
 * public methods first read the status-after value of the order's newest entry through the private
 * query. They use that value as the new entry's status-before, then attach a new entity, fill it
 * and save the context. Database update failures during the save are rethrown as
 * AlvedorInvalidOperationException with the original exception as inner exception.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Enums.MobilerMonteur;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Shared.Exceptions;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal class MobilerMonteurLogbuchService : IMobilerMonteurLogbuchService
    {
        #region Defines

        private readonly ILogger<MobilerMonteurService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IBenutzerContext _benutzerContext;
        private readonly ICultureService _cultureService;

        /// <summary>
        /// These fixed texts are written verbatim into LogEintrag, so changing one changes the text
        /// of every new journal row of that kind.
        /// </summary>
        private const string AuftragAbschliessen = "Auftrag abgeschlossen";
        private const string AuftragRuckuebertragen = "Auftrag an Zentralsystem zurückübertragen";
        private const string AuftragUebertragen = "Auftrag übertragen";
        private const string AuftragAngelegt = "Auftrag am mobilen Gerät angelegt";
        private const string AuftragDelegiert = "Auftrag delegiert";
        private const string AnClientUebertragen = "Auftrag an mobiles Gerät übertragen";
        private const string AbschlussinfosUebertragen = "Abschlussinformationen an Zentralsystem übertragen";
        private const string AuftragZurueckgesetzt = "Auftrag wurde zurückgesetzt";


        public MobilerMonteurLogbuchService(
            ILogger<MobilerMonteurService> logger,
            IAlvedorContext ctx,
            IBenutzerContext benutzerContext,
            ICultureService cultureService)
        {
            _logger = logger;
            _ctx = ctx;
            _benutzerContext = benutzerContext;
            _cultureService = cultureService;
        }

        #endregion


        #region Service

        #region Public Methods

        /// <summary>
        ///     Erstellt einen Logbucheintrag für einen Montageauftrag.
        /// </summary>
        /// <param name="montageauftragId">Der Montageauftrag.</param>
        /// <param name="logbuchStatus">Der gewünschte Logbuch-Status.</param>
        /// <param name="anlageZeitpunkt">[OPTIONAL] Der Zeitpunkt, an dem der Logbucheintrag ausgeführt wurde. Default: Die Serverzeit.</param>
        /// <param name="logbuchEintrag">[OPTIONAL] Den LogbuchEintrag anpassen.</param>
        /// <returns>Ein asynchron auszuführender Vorgang.</returns>
        public async Task AddEintragAsync(int montageauftragId, LogbuchStatus logbuchStatus, DateTime? anlageZeitpunkt = null, string logbuchEintrag = null)
        {
            _logger.LogTrace("{Method} ({montageauftragId}, {logbuchStatus}, {anlageZeitpunkt}, {logbuchEintrag})", nameof(AddEintragAsync), montageauftragId, logbuchStatus, anlageZeitpunkt, logbuchEintrag);
            try
            {
                // The query yields null when the order has no entries yet, which becomes 0 here;
                // if the newest entry has status-after 400, the new entry gets status-before 400.
                short statusVorher = ((short?)await this.GetLetztenStatusLogbucheintragAsync(montageauftragId)) ?? 0;

                var mobLog = new MontJournMobLog();
                // The entity is tracked before its properties are set; the later SaveChangesAsync
                // persists it together with any other pending changes in the same context
                // instance.
                _ctx.Attach(mobLog);

                mobLog.Benutzer = _benutzerContext.Anmeldekuerzel;
                // A null argument falls back to the server's local time, not UTC.
                mobLog.Zeitpunkt = anlageZeitpunkt ?? DateTime.Now; //bei Abschlussinformationen von mobilen Geräten wird der von der App übergebene Zeitpunkt verwendet, nicht der aktuelle Zeitpunkt

                // Each case sets the text and the status-after; except for AnhangartGeloescht, the
                // caller's logbuchEintrag is ignored.
                switch (logbuchStatus)
                {
                    case LogbuchStatus.AuftragAngelegt:
                        mobLog.LogEintrag = AuftragAngelegt;
                        mobLog.LogMOBStatusNachher = 0;
                        break;

                    case LogbuchStatus.Uebertragen:
                        mobLog.LogEintrag = AuftragUebertragen;
                        mobLog.LogMOBStatusNachher = 0;
                        break;

                    case LogbuchStatus.Delegiert:
                        mobLog.LogEintrag = AuftragDelegiert;
                        mobLog.LogMOBStatusNachher = 0;
                        break;

                    case LogbuchStatus.AuftragAbgeschlossen:
                        mobLog.LogEintrag = AuftragAbschliessen;
                        // Completing sets status-after to 400, which later entries for this order
                        // then read back as their status-before.
                        mobLog.LogMOBStatusNachher = 400;
                        break;

                    case LogbuchStatus.AuftragRueckgemeldet:
                        mobLog.LogEintrag = AuftragRuckuebertragen;
                        // Returning the order sets status-after to 500.
                        mobLog.LogMOBStatusNachher = 500;
                        break;

                    case LogbuchStatus.AnClientUebertragen:
                        mobLog.LogEintrag = AnClientUebertragen;
                        mobLog.LogMOBStatusNachher = 0;
                        break;

                    case LogbuchStatus.AbschlussinfosUebertragen:
                        mobLog.LogEintrag = AbschlussinfosUebertragen;
                        mobLog.LogMOBStatusNachher = 0;
                        break;

                    case LogbuchStatus.AuftragZurueckgesetzt:
                        mobLog.LogEintrag = AuftragZurueckgesetzt;
                        mobLog.LogMOBStatusNachher = 0;
                        break;

                    case LogbuchStatus.AnhangartGeloescht:
                        // Only this case uses the caller's text, with a fixed fallback when it is
                        // null, and it keeps the previous status unchanged.
                        mobLog.LogEintrag = logbuchEintrag ?? $"Anhangart \"unbekannt\" gelöscht";
                        mobLog.LogMOBStatusNachher = statusVorher;
                        break;

                    default:
                        // This exception is not a DbUpdateException, so it leaves the method
                        // unwrapped, and the save never runs.
                        throw new ArgumentOutOfRangeException(nameof(logbuchStatus), logbuchStatus, null);
                }

                // This is set after the switch so that every case records the status read at the
                // start.
                mobLog.LogMOBStatusVorher = statusVorher;
                mobLog.MontJournId = montageauftragId;

                // Only a DbUpdateException from this save is converted by the catch below.
                await _ctx.SaveChangesAsync();
            }
            catch (DbUpdateException dbuex)
            {
                // The message names the requested status; the database error is kept as the inner
                // exception.
                throw new AlvedorInvalidOperationException($"Der Logbucheintrag \"{logbuchStatus}\" konnte nicht erzeugt werden.", dbuex);
            }
        }


        /// <summary>
        ///     Fügt einen Logbucheintrag für eine Unterschrift hinzu.
        /// </summary>
        /// <param name="montageauftragId">Der Montageauftrag.</param>
        /// <param name="zeitpunkt">Der Zeitpunkt, an dem die Unterschrift angelegt wurde.</param>
        /// <param name="anhangArt">Die Unterschrift-Art (Kunde oder Monteur).</param>
        /// <returns>Ein asynchron auszuführender Vorgang.</returns>
        public async Task AddUnterschriftEintragAsync(int montageauftragId, DateTime zeitpunkt, AnhangArt anhangArt)
        {
            _logger.LogTrace("{Method} ({montageauftragId}, {zeitpunkt}, {anhangArt})", nameof(AddUnterschriftEintragAsync), montageauftragId, zeitpunkt, anhangArt);
            // Unlike in AddEintragAsync, this read happens before the try block, so any error it
            // raises passes through unconverted.
            short statusVorher = ((short?)await this.GetLetztenStatusLogbucheintragAsync(montageauftragId)) ?? 0;

            try
            {
                var mobLog = new MontJournMobLog();
                _ctx.Attach(mobLog);

                // The order id is set before the text here, unlike in AddEintragAsync, but the
                // order of these assignments has no effect before the save.
                mobLog.MontJournId = montageauftragId;
                mobLog.Benutzer = _benutzerContext.Anmeldekuerzel;
                mobLog.Zeitpunkt = zeitpunkt;
                // The timestamp is formatted with "G" (short date, long time) in the current
                // culture; AnhangArt values other than the two signature kinds produce an empty
                // text.
                mobLog.LogEintrag = anhangArt switch
                {
                    AnhangArt.Kundenunterschrift => $"Kundenunterschift ({zeitpunkt.ToString("G", _cultureService.CurrentCulture)})",
                    AnhangArt.Monteurunterschrift => $"Monteurunterschift ({zeitpunkt.ToString("G", _cultureService.CurrentCulture)})",
                    _ => string.Empty
                };
                // Both status fields get the same value, so a signature entry never changes the
                // order's status chain.
                mobLog.LogMOBStatusVorher = statusVorher;
                mobLog.LogMOBStatusNachher = statusVorher;

                await _ctx.SaveChangesAsync();
            }
            catch (DbUpdateException dbuex)
            {
                // The same message is used for customer and fitter signatures.
                throw new AlvedorInvalidOperationException("Der Logbucheintrag \"Kundenunterschrift\" konnte nicht erzeugt werden.", dbuex);
            }
        }

        #endregion


        #region Private Methods

        /// <summary>
        ///     Ruft den letzten Status eines Montageauftrags ab.
        /// </summary>
        /// <param name="montageauftragId">Der Montageauftrag.</param>
        /// <returns>Der aktuelle Status des Montageauftrags. Wenn der Montageauftrag nicht gefunden wurde, dann <see langword="null"/>.</returns>
        private Task<int?> GetLetztenStatusLogbucheintragAsync(int montageauftragId)
        {
            _logger.LogTrace("{Method} ({montageauftragId})", nameof(GetLetztenStatusLogbucheintragAsync), montageauftragId);
            // Filters the order's entries, sorts them newest first by Zeitpunkt and returns the
            // first status-after as int?, or null when none exist. Because Zeitpunkt can come from
            // the app, an entry with an earlier supplied time is not treated as the newest even
            // when it was written last. For example, if entries have times 10:00 (status-after
            // 400) and 09:00 (status-after 0), the result is 400. The order among entries with
            // equal Zeitpunkt is not defined.
            return _ctx.MontJournMobLog
                .Where(l => l.MontJournId == montageauftragId)
                .OrderByDescending(l => l.Zeitpunkt)
                .Select(l => (int?)l.LogMOBStatusNachher)
                .FirstOrDefaultAsync();
        }

        #endregion

        #endregion
    }
}
