/*
 * Declares the Wartung side of time recording: checking and searching Wartungsauftraege, resolving
 * an Auftrag or Anlagen number, loading bookings and Termin Vorgaenge, and registering AutoMapper
 * maps. The Map methods add entries to an IMapperConfigurationExpression. The loading methods
 * receive an IConfigurationProvider from the caller, so they depend on a configuration built
 * elsewhere.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Service.Dto.Zeiterfassung;

namespace Alvedor.Api.Service.Services.Zeiterfassung.Contracts
{
    public interface IZeiterfassungWartungService
    {
        bool GetWartungsVersionV2();

        /// <summary>
        /// GetUngueltigeWartungsAuftraegeAsync and GetGueltigeWartungsAuftraegeAsync take identical
        /// arguments: the order numbers plus the two flags buchungAufAbgeschlossene and
        /// buchungAufNochNichtEingegangene.
        /// </summary>
        Task<IEnumerable<string>> GetUngueltigeWartungsAuftraegeAsync(
            List<string> wartungsAuftraege,
            bool buchungAufAbgeschlossene,
            bool buchungAufNochNichtEingegangene
        );

        Task<IEnumerable<string>> GetGueltigeWartungsAuftraegeAsync(
            List<string> wartungsAuftraege,
            bool buchungAufAbgeschlossene,
            bool buchungAufNochNichtEingegangene
        );

        Task<List<string>> SearchWartungVorgaengeAsync(
            string searchTerm,
            bool buchungAufAbgeschlossene,
            bool buchungAufNochNichtEingegangene
        );

        /// <summary>
        /// Returns a count rather than the list, and adds a nullable wartungsvertragKennzeichen to
        /// the arguments of SearchWartungVorgaengeAsync.
        /// </summary>
        Task<int> SearchWartungVorgaengeCountInactiveAsync(
            string searchTerm,
            bool buchungAufAbgeschlossene,
            bool buchungAufNochNichtEingegangene,
            string? wartungsvertragKennzeichen
        );

        /// <summary>
        /// The return type is a nullable tuple of two strings, so callers must handle a null
        /// result.
        /// </summary>
        Task<(string, string)?> GetWartungAuftragZuVorgangsnummer(DtoZeitmeldung sonstigeZeitmeldungenMitVorgangsnummer);

        Task<string?> GetWartungAnlagenNummerZuAuftrag(string auftragsNummer);

        Task<List<DtoZeitbuchung>> LadeZeitbuchungenAsync(DateTime von, DateTime bis, IConfigurationProvider configurationProvider);

        /// <summary>
        /// The parameter named mapper is an IConfigurationProvider, not an IMapper.
        /// </summary>
        Task<List<DtoSearchResultZeiterfassung>> GetWartauftreageAsync(List<string> wartauftraege, IConfigurationProvider mapper);

        void MapMontJournWartung(IMapperConfigurationExpression cfg);

        void MapTerminVorgaenge(IMapperConfigurationExpression cfg);

        void MapArbeitszeitWartungAuftrag(IMapperConfigurationExpression cfg);

        /// <summary>
        /// Synchronous and returns an IQueryable&lt;MontStrgTermine&gt;, so its result fits the
        /// query argument of GetTerminVorgaengeAsync.
        /// </summary>
        IQueryable<MontStrgTermine> WhereBuchungAufAbgeschlosseneVorgaenge(IQueryable<MontStrgTermine> query, bool buchungAufAbgeschlossene);

        Task<List<DtoSearchResultZeiterfassungTermin>> GetTerminVorgaengeAsync(
            DateTime von,
            DateTime bis,
            IQueryable<MontStrgTermine> query,
            bool buchungAufNochNichtEingegangene,
            IConfigurationProvider mapper
        );
    }
}
