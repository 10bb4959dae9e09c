/*
 * Declares the main time-recording operations: loading bookings for a date range, adding
 * Zeitmeldungen, searching active, inactive and Termin Vorgaenge, and a Fehlernummer text lookup.
 * It also gives the last closed day per personalnummer and deletion by montJournId.
 */
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Enums.Zeiterfassung;

namespace Alvedor.Api.Service.Services.Zeiterfassung.Contracts
{
    public interface IZeiterfassungService
    {
        Task<IEnumerable<DtoZeitbuchung>> LoadZeitbuchungenAsync(DateTime von, DateTime bis);

        /// <summary>
        /// Callers that omit validateBuchungen pass true.
        /// </summary>
        Task<DtoZeiterfassungResults> AddZeitmeldungenAsync(
            IList<DtoZeitmeldung> zeitmeldungen,
            bool validateBuchungen = true
        );

        Task<DtoZeiterfassungSetup> GetSetup();

        // Zeiterfassung
        Task<DtoSearchResultZeiterfassungKomplett> SearchVorgaengeAktiveAsync(string searchTerm);

        Task<DtoSearchResultZeiterfassungKomplett> SearchVorgaengeInaktiveAsync(string searchTerm);

        Task<IEnumerable<DtoSearchResultZeiterfassungTermin>> SearchTerminVorgaengeAsync(
            DateTime von, DateTime bis
        );
        /// <summary>
        /// Takes only a start date, unlike SearchTerminVorgaengeAsync above, which needs both
        /// bounds.
        /// </summary>
        Task<IEnumerable<DtoSearchResultZeiterfassungTermin>> SearchTerminVorgaengeNaechsterFaelligerTagAsync(
            DateTime startDatum
        );

        // Sonstige
        IDictionary<Fehlernummer, string> GetFehlernummernLookup();


        /// <summary>
        /// The result is a nullable DateTime, so callers must handle a missing value.
        /// </summary>
        Task<DateTime?> GetLetztenAbgeschlossenenTagAsync(int personalnummer);

        Task DeleteZeitmeldungenAsync(int montJournId);
    }
}
