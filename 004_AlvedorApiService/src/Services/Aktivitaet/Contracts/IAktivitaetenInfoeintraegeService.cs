using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Aktivitaeten;

namespace Alvedor.Api.Service.Services.Aktivitaet.Contracts
{
    /// <summary>
    /// Writes info entries for an activity into WflowInforuecklauf. The AddSystemInfoEintrag
    /// methods documented here write only when the matching user setting is present, so a call may
    /// store nothing. The methods below take the previous and the new value together so that one
    /// entry can record the change.
    /// </summary>
    public interface IAktivitaetenInfoeintraegeService
    {
        /// <summary>
        /// Adds a "Erledigt" Eintrag, if required by settings <see cref="WflowBenPropertyWert.NkwpInfoAktivitaetStatusErledigt"/>
        /// </summary>
        /// <param name="aktivitaetId"></param>
        Task AddSystemInfoEintragErledigtAsync(int aktivitaetId);

        /// <summary>
        /// Adds a "Eigentuemerwechsel" Eintrag, if required by settings <see cref="WflowBenPropertyWert.NkwpInfoAktivitaetBearbeiter"/>
        /// </summary>
        /// <param name="aktivitaetId"></param>
        /// <param name="eigentuemer">Name of the eigentuemer, oder null falls es keinen mehr gibt oder der Name nicht gefunden werden konnte</param>
        Task AddSystemInfoEintragEigentuemerAsync(int aktivitaetId, string eigentuemer);

        /// <summary>
        /// Adds a "Kennzeichenänderung" Eintrag, if required by settings <see cref="WflowBenPropertyWert.NkwpInfoAktivitaetKennzeichen"/>
        /// </summary>
        /// <param name="aktivitaetId"></param>
        /// <param name="bisherigeArt">Null if not set</param>
        /// <param name="neuArt">Null, if unset</param>
        Task AddSystemInfoEintragArtAsync(int aktivitaetId, int? bisherigeArt, int? neuArt);

        /// <summary>
        /// Adds a "Prioritätsänderung" Eintrag, if required by settings <see cref="WflowBenPropertyWert.NkwpInfoAktivitaetPrioaenderung"/>
        /// </summary>
        /// <param name="aktivitaetId"></param>
        /// <param name="bisherigePrio">Zuletzt bekannte Priorität</param>
        /// <param name="neuePrioId">Prioritäts Id</param>
        Task AddSystemInfoEintragPrioAsync(int aktivitaetId, WflowPrioritaeten bisherigePrio, int? neuePrioId);

        /// <summary>
        /// Eintrag als InfoEintrag in <see cref="WflowInforuecklauf" /> abspeichern, wenn Einstellung vorhanden.<br />
        /// - <see cref="WflowBenPropertyWert.NkwpInfoAktivitaetStatusErledigt" /><br />
        /// - <see cref="WflowBenPropertyWert.NkwpInfoAktivitaetKennzeichen" /><br />
        /// - <see cref="WflowBenPropertyWert.NkwpInfoAktivitaetPrioaenderung" /><br />
        /// - <see cref="WflowBenPropertyWert.NkwpInfoAktivitaetBearbeiter" />
        /// </summary>
        Task SaveInfoEintragAsync(DtoInfoEintrag infoEintrag);

        /// <summary>
        /// Neuen Eintrag als InfoEintrag in <see cref="WflowInforuecklauf" /> hinzufügen.
        /// </summary>
        /// <returns><see cref="WflowInforuecklauf.WflowInforuecklaufId"/></returns>
        Task<int> AddInfoEintragAsync(DtoInfoEintrag infoEintrag);

        /// <summary>
        /// Adds a "Zu erledigen bis" Eintrag, if required by settings <see cref="WflowBenPropertyWert.NkwpInfoZuErledigenBis"/>.<br />
        /// Abhängig von <paramref name="neuesDatum"/> und <paramref name="bisherigesDatum"/> wird der passende Eintrag gespeichert.
        /// </summary>
        Task AddSystemInfoEintragDatumZuErledigenBisAsync(int aktivitaetId, DateTime? bisherigesDatum, DateTime? neuesDatum);

        /// <summary>
        /// Adds a "Privat gesetzt" Eintrag, if required by settings <see cref="WflowBenPropertyWert.NkwpInfoPrivatgesetzt"/>.
        /// </summary>
        Task AddSystemInfoEintragPrivatAsync(int aktivitaetId, bool privat);

        /// <summary>
        /// Takes both the previous and the new Adresskuerzel so the entry can show the change.
        /// </summary>
        Task AddSystemInfoEintragAdresseAsync(int aktivitaetId, string bisherigesAdresskuerzel, string neuesAdresskuerzel);

        /// <summary>
        /// Previous and new Ansprechpartner ids are long, like the ids in
        /// LoadAnsprechpartnerByIdsAsync.
        /// </summary>
        Task AddSystemInfoEintragAnsprechpartnerAsync(int aktivitaetId, long bisherigeAnsprechpartnerId, long neueAnsprechpartnerId);

        /// <summary>
        /// Takes whole DtoVorgang objects for before and after rather than ids.
        /// </summary>
        Task AddSystemInfoEintragVorgangAsync(int aktivitaetId, DtoVorgang bisherigerVorgang, DtoVorgang neuerVorgang);

        /// <summary>
        /// Takes the previous and the new AktiveRueckmeldungArt of the activity.
        /// </summary>
        Task AddSystemInfoEintragRueckmeldungAsync(int aktivitaetId, Model.Values.AktiveRueckmeldungArt bisherigeArt, Model.Values.AktiveRueckmeldungArt neueArt);

        /// <summary>
        /// Deletes by the id that AddInfoEintragAsync returns.
        /// </summary>
        Task DeleteInfoEintragAsync(int infoEintragId);
    }
}
