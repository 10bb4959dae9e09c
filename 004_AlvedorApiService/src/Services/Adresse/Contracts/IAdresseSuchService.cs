using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Enums.Adressen;

namespace Alvedor.Api.Service.Services.Adresse.Contracts
{
    public interface IAdresseSuchService
    {
        /// <summary>
        /// Liest aus den Benutzereinstellungen, ob statt der Datenbanksuche die ElasticSearch Adressensuche genutzt werden soll.
        /// </summary>
        bool IsElasticSearchAdressenAktiv { get; }

        /// <summary>
        /// Free-text search over addresses returning one result object.
        /// </summary>
        Task<DtoSearchResultAdresse> SearchAsync(string searchTerm);

        /// <summary>
        /// Searches contact entries limited to the given Kontaktart values.
        /// </summary>
        Task<IEnumerable<DtoKontaktSearchResult>> SearchAsync(IEnumerable<Kontaktart> kontaktarten, string searchterm);

        /// <summary>
        /// Returns matching values of a single Benutzerfeld.
        /// </summary>
        Task<IEnumerable<string>> SearchBenutzerfeldAsync(Benutzerfeld benutzerfeld, string searchTerms);
    }
}
