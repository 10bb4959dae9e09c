using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto.Push;
using Alvedor.Api.Service.Enums.Push;
using Alvedor.Api.Service.Services.Push.Contracts;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Service.Services.Contracts;

namespace Alvedor.Api.Service.Services.Push
{
    /// <summary>
    /// Dienst zur Benachrichtigung bei neuen Aufträgen
    /// </summary>
    internal class AuftragNotificationService : NotificationServiceBase, IAuftragNotificationService
    {
        /// <summary>
        /// Cachen von aktuell zugewiesenen Aufträgen --> Erzeugung von Differenzliste
        /// Wichtig: Single Instance muß sichergestellt sein
        /// </summary>
        private readonly AuftragNotificationDiffList _auftragNotificationDiffList;

        /// <summary>
        /// Hilfsmethoden zur Personalnummer
        /// </summary>
        private readonly IPersonalHelper _personalHelper;

        public AuftragNotificationService(ILogger<AuftragNotificationService> logger, IAlvedorContext ctx, 
                                          AuftragNotificationDiffList auftragNotificationDiffList, IPersonalHelper personalHelper)
            : base(logger, ctx)
        {
            _auftragNotificationDiffList = auftragNotificationDiffList;
            _personalHelper = personalHelper;
        }

        /// <summary>
        /// Die Menge der Benachrichtigungen bzgl. erhaltener und verlorener Aufträge im Mandanten
        /// </summary>
        /// <param name="mandant"></param>
        public async Task<(IEnumerable<DtoNotificationInfo<string>> neueAuftraege, IEnumerable<DtoNotificationInfo<string>> entzogeneAuftraege)> GetAuftragNotificationsAsync(string mandant)
        {
            Logger.LogTrace("{Method} ({mandant})", nameof(GetAuftragNotificationsAsync), mandant);
            
            var registrierteBenutzer = await LoadRegistierteBenutzerkuerzelAsync();

            // werte die Liste aller bereits registrierten Benutzer in der Mandanten-Differenz-Liste aus und entferne nicht mehr registrierte Benutzer
            if (!_auftragNotificationDiffList.AktuelleAuftraege.ContainsKey(mandant))
                _auftragNotificationDiffList.AktuelleAuftraege.Add(mandant, new Dictionary<string, List<string>>());
            // Pruning runs before the empty check below, so with no registered users the stored
            // lists of this mandant are emptied too. ToList copies the keys because entries are
            // removed inside the loop.
            foreach (var buchzeichen in _auftragNotificationDiffList.AktuelleAuftraege[mandant].Keys.ToList().Where(b => !registrierteBenutzer.Contains(b)))
                _auftragNotificationDiffList.AktuelleAuftraege[mandant].Remove(buchzeichen);

            // für alle Benutzer, für die Auftragänderungen zu vermelden sind, ist eine Differenzliste zu erstellen und die Aufträge zu extrahieren, die
            // hinzugekommen und die entzogen wurden
            var benachrichtungenNeueAktivitaeten = new List<DtoNotificationInfo<string>>();
            var benachrichtungenEntzogeneAuftraege = new List<DtoNotificationInfo<string>>();

            // Returns two empty results. Nothing has been queried yet at this point.
            if (!registrierteBenutzer.Any())
                return (Array.Empty<DtoNotificationInfo<string>>(), Array.Empty<DtoNotificationInfo<string>>());

            foreach (var registrierterBenutzer in registrierteBenutzer)
            {
                // Users whose Personalnummer is 0 are skipped, and their stored list is left as it
                // was.
                var personalNr = await _personalHelper.GetPersonalnummerAsync(registrierterBenutzer);
                if (personalNr != 0)
                {
                    // Extrahiere die Montageaufträge zu einem konkreten Zeitpunkt
                    var auftraegeZumZeitpunkt = await LoadAuftraegeZumZeitpunktAsync(personalNr);

                    // Finde neu hinzugekommene Aufträge als Vergleich zum letzten Abgleich 
                    var neueAuftraege = GetNeueAuftraege(mandant, registrierterBenutzer, auftraegeZumZeitpunkt);
                    // GetNeueAuftraege reads the stored list, so it must run before
                    // AktualisiereDifferenzListe overwrites it. AddRange materializes this lazy
                    // Select before that update happens. With the order swapped, no order would
                    // ever be reported as new.
                    var neueAuftraegeNotifactions = neueAuftraege.Select(id => new DtoNotificationInfo<string>
                    {
                        Id = id,
                        Empfaenger = new[] { registrierterBenutzer },
                        MessageType = MessageType.NeuerAuftrag
                    });
                    
                    benachrichtungenNeueAktivitaeten.AddRange(neueAuftraegeNotifactions);

                    // Aktualisiere die Differenzliste für diesen Benutzer 
                    var entfernteAuftraege = AktualisiereDifferenzListe(mandant, registrierterBenutzer, auftraegeZumZeitpunkt);
                    // A removed order is reported only when the mobile log holds an entry for it
                    // with status 0 afterwards and exactly the text "Auftragsentzug im
                    // Hauptsystem". Orders that leave the set for any other reason raise no
                    // notification.
                    var entfernteAuftraegeNotifactions = (await ErmittleEntzogeneAuftraegeAsync(entfernteAuftraege)).Select(montageauftragNr => new DtoNotificationInfo<string>
                    {
                        Id = montageauftragNr,
                        Empfaenger = new[] { registrierterBenutzer },
                        MessageType = MessageType.AuftragEntzogen
                    });
                    benachrichtungenEntzogeneAuftraege.AddRange(entfernteAuftraegeNotifactions);
                }
            }

            // Duplikate zusammenführen
            var neueAuftraegeZusammengefuehrt = VerdichteBenachrichtigungen(benachrichtungenNeueAktivitaeten, MessageType.NeuerAuftrag);
            var entzogeneAuftraegeZusammengefuehrt = VerdichteBenachrichtigungen(benachrichtungenEntzogeneAuftraege, MessageType.AuftragEntzogen);

            return (neueAuftraegeZusammengefuehrt, entzogeneAuftraegeZusammengefuehrt);
        }
        
        private async Task<List<string>> LoadAuftraegeZumZeitpunktAsync(int personalNr)
        {
            Logger.LogTrace("{Method} ({personalNr})", nameof(LoadAuftraegeZumZeitpunktAsync), personalNr);
            
            // An order counts for the user in two cases: it is Abgeschlossen and the user is
            // listed as Monteur on its term, or it is Geschlossen with the user as Hauptmonteur.
            // PersNr is compared as text, so 42 is matched as "42".
            return await Ctx.MontJourn
                .Where(m =>
                    (m.Status == Model.Values.Montageauftrag.Status.Abgeschlossen
                     && m.MontStrgTermin.MontStrgPers.Any(t => t.PersNr == "" + personalNr && t.PersArt == Model.Entities.Termindaten.Persart.Monteur))
                    || (m.Status == Model.Values.Montageauftrag.Status.Geschlossen
                        && m.Hauptmonteur == personalNr))
                .Select(m => m.Montageauftragsnummer)
                .ToListAsync();
        }

        /// <summary>
        /// Ermittle alle Montageaufträge aus dem Mobile Log (protokolliert, wenn ein Auftrag in den Status 0 gesetzt wird)
        /// </summary>
        /// <param name="entfernteAuftraege">Menge der entfernten Montageaufträge</param>
        /// <returns>Menge der Auftragsentzüge</returns>
        private async Task<List<string>> ErmittleEntzogeneAuftraegeAsync(ICollection<string> entfernteAuftraege)
        {
            Logger.LogTrace("{Method} ({entfernteAuftraege})", nameof(ErmittleEntzogeneAuftraegeAsync), entfernteAuftraege);
            
            // An empty input yields no rows. One order can have several matching log rows, so the
            // result may contain the same number more than once.
            return await Ctx.MontJournMobLog
                .Where(mobLog => entfernteAuftraege.Contains(mobLog.MontJourn.Montageauftragsnummer))
                .Where(mobLog => mobLog.LogMOBStatusNachher == 0)
                .Where(mobLog => mobLog.LogEintrag == "Auftragsentzug im Hauptsystem")
                .Select(mobLog => mobLog.MontJourn.Montageauftragsnummer)
                .ToListAsync();
        }

        /// <summary>
        /// Ermittelt die Aufträge die nur im Menge der derzeit bekannt sind, vor der Aktualisierung der Differenzliste
        /// Bei der ersten Ausführung werden alle Aufträge als neu vermerkt
        /// </summary>
        /// <param name="mandant">Der Mandant</param>
        /// <param name="registrierterBenutzer">Der Benutzername, also z.B. Buchungszeichen oder E-Mail-Adresse</param>
        /// <param name="auftraegeZumZeitpunkt">Die Menge der Montageaufträge für den Benutzer</param>
        /// <returns>Menge der neuen Montageaufträge</returns>
        private IEnumerable<string> GetNeueAuftraege(string mandant, string registrierterBenutzer, IEnumerable<string> auftraegeZumZeitpunkt)
        {
            Logger.LogTrace("{Method} ({mandant}, {registrierterBenutzer}, {auftraegeZumZeitpunkt})", nameof(GetNeueAuftraege), mandant, registrierterBenutzer, auftraegeZumZeitpunkt);
            
            var neueAuftraege = new List<string>();
            // A user without a stored list gets all current orders back as new. This covers the
            // first run and a user who was pruned and registered again.
            if (!_auftragNotificationDiffList.AktuelleAuftraege.ContainsKey(mandant) || 
                !_auftragNotificationDiffList.AktuelleAuftraege[mandant].ContainsKey(registrierterBenutzer))
                return auftraegeZumZeitpunkt;

            // Example: stored [A, B] and current [B, C] gives [C].
            neueAuftraege.AddRange(auftraegeZumZeitpunkt.Where(auftragId => !_auftragNotificationDiffList.AktuelleAuftraege[mandant][registrierterBenutzer].Contains(auftragId)));
            
            return neueAuftraege;
        }

        /// <summary>
        /// Aktualisiert die DifferenzList für einen Benutzer
        /// Bei der ersten Ausführung wird kein Differenz für den Benutzer erstellt
        /// </summary>
        /// <param name="mandant">Der Mandant</param>
        /// <param name="registrierterBenutzer">Der Benutzername, also z.B. Buchungszeichen oder E-Mail-Adresse</param>
        /// <param name="auftraegeZumZeitpunkt">Die Menge der Montageaufträge für den Benutzer</param>
        private List<string> AktualisiereDifferenzListe(string mandant, string registrierterBenutzer, IReadOnlyCollection<string> auftraegeZumZeitpunkt)
        {
            Logger.LogTrace("{Method} ({mandant}, {registrierterBenutzer}, {auftraegeZumZeitpunkt})", nameof(AktualisiereDifferenzListe), mandant, registrierterBenutzer, auftraegeZumZeitpunkt);

            // Missing mandant and user entries are created here. On a first run the list is stored
            // and no removals are reported.
            if (!_auftragNotificationDiffList.AktuelleAuftraege.ContainsKey(mandant))
                _auftragNotificationDiffList.AktuelleAuftraege.Add(mandant, new Dictionary<string, List<string>>());
            if (!_auftragNotificationDiffList.AktuelleAuftraege[mandant].ContainsKey(registrierterBenutzer))
                _auftragNotificationDiffList.AktuelleAuftraege[mandant].Add(registrierterBenutzer, new List<string>());

            var auftraegeBisher = _auftragNotificationDiffList.AktuelleAuftraege[mandant][registrierterBenutzer];
            // ToList forces Except before the Clear below; a deferred Except would see the emptied
            // list. Example: stored [A, B] and current [B, C] gives removed [A], and the stored
            // list becomes [B, C].
            var entfernteAuftraege = auftraegeBisher.Except(auftraegeZumZeitpunkt).ToList();

            // Cleared and refilled in place, so the same List instance stays in the dictionary.
            auftraegeBisher.Clear();
            auftraegeBisher.AddRange(auftraegeZumZeitpunkt);
            
            return entfernteAuftraege;
        }
    }
}
