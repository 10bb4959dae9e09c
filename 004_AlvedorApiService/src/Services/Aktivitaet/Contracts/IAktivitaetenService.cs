/*
 * Contract for core activity operations. It covers creating activities, saving informed users and
 * their properties, managing Zusatzadressen and Hilfreich entries, checking and reopening status,
 * and linking activities to Termine. AddAktivitaetAsync and SaveInformierteBenutzerAsync take a
 * createInternalTransaction flag that defaults to true and that callers can set to false. The
 * Kennzeichen, Zustaendigkeit and AktivitaetStatus lookups are returned, and the two dictionary
 * lookups are built without awaiting.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Enums.Aktivitaeten;

namespace Alvedor.Api.Service.Services.Aktivitaet.Contracts
{
    public interface IAktivitaetenService
    {
        Task<IEnumerable<IOptionItem<string>>> LoadKennzeichenAsync();
        Task<int> AddAktivitaetAsync(DtoAktivitaetBase aktivitaet, int? terminId = null, bool createInternalTransaction = true);

        IDictionary<Zustaendigkeit, string> GetZustaendigkeitLookup();

        /// <summary>
        /// ignoreAktivitaetenGeandertDatum defaults to false, so by default the changed date is not
        /// ignored.
        /// </summary>
        Task<IEnumerable<DtoUserInformiert>> SaveInformierteBenutzerAsync(int aktivitaetId, DtoUser[] users, bool createInternalTransaction = true, bool ignoreAktivitaetenGeandertDatum = false);
        IDictionary<AktivitaetStatus, string> GetAktivitaetStatusLookup();
        Task SaveInformierteBenutzerPropertiesAsync(int aktivitaetId, DtoUserInformiertParam userInformiertParam);

        Task<int> AddZusatzadresseAsync(int aktivitaetId, string adrNrGes, string bemerkung);

        /// <summary>
        /// The id taken here and by DeleteZusatzadresseAsync is named adressId, not aktivitaetId.
        /// </summary>
        Task SaveZusatzadresseAsync(int adressId, string bemerkung);

        Task DeleteZusatzadresseAsync(int adressId);

        Task<int> AddHilfreichAsync(int aktivitaetId);

        Task DeleteHilfreichAsync(int id);

        /// <summary>
        /// Prüft ob <paramref name="statusValue"/> gültig ist.<br />
        /// Wenn nicht wird ein <see cref="Model.InvalidCastException"/> geworfen.
        /// </summary>
        void EnsureStatus(AktivitaetStatus? statusValue);

        Task SaveGeaendertAsync(int aktivitaetId);

        Task<int> LoadAktivitaetTerminIdAsync(int aktivitaetId);

        /// <summary>
        /// Setzt den Aktivitätenstatus auf offen und Versorgt das Geändert Feld in <see cref="Model.Entities.Aktivitaetenmanagement.WflowAktivitaeten"/> mit aktuellen Werten.
        /// </summary>
        Task ReOpenAktivitaetAsync(int aktivitaetId);

        /// <summary>
        /// Despite its Ensure prefix, this returns a bool for the given terminId, unlike the void
        /// EnsureStatus.
        /// </summary>
        Task<bool> EnsureTerminIdMitTerminaktivitaetVerknuepfbar(int terminId);

        Task<int> SaveTerminAktivitaetAsync(DtoTermin termin, int aktivitaetenArtId, ArtTerminAktivitaet artTerminAktivitaet);
    }
}
