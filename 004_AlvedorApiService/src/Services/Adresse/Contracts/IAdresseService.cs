/*
 * Contract for address operations keyed by adresskuerzel. It covers loading setup data, and
 * loading details, complete records or main contacts either for one address or in batches. It also
 * covers creating and saving addresses, adding, saving and removing Kontakte and Ansprechpartner,
 * and loading Selekts, Anreden, Briefanreden and background colours per Adressart.
 */
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Model.Values.Adresse;
using System.Transactions;

namespace Alvedor.Api.Service.Services.Adresse.Contracts
{
    public interface IAdresseService
    {
        Task<DtoAdresseSetup> GetSetupAsync();

        Task<DtoAdresseDetails> LoadAdressDetailsAsync(string adresskuerzel);

        Task<IEnumerable<DtoAdresseDetails>> LoadAdressenDetailsAsync(IEnumerable<string> adresskuerzel);

        Task<DtoAdresseKomplett> LoadAdressKomplettAsync(string adresskuerzel);

        Task<IEnumerable<DtoAdresseKomplett>> LoadAdressenKomplettAsync(IEnumerable<string> adresskuerzel);

        Task<IEnumerable<DtoAdresseHauptkontakte>> LoadAdressenHauptkontakteAsync(IEnumerable<string> adresskuerzel);

        Task<string> AddAdresseAsync(DtoAdresseNeuanlage adresse);

        Task SaveAdresseAsync(DtoAdresseDetails adresse);

        Task<int> AddKontaktAsync(DtoKontakt dtoKontakt, string adresskuerzel);

        Task<int> SaveKontaktAsync(DtoKontakt kontakt);

        /// <summary>
        /// The transaction parameter defaults to null, so callers outside a transaction can omit
        /// it.
        /// </summary>
        Task RemoveKontaktAsync(int kontaktId, CommittableTransaction transaction = null);

        /// <summary>
        /// Returns a long, but LoadAnsprechpartnerByIdAsync and RemoveAnsprechpartnerAsync take an
        /// int id, so a caller passing the result on must keep it within int range.
        /// </summary>
        Task<long> AddAnsprechpartenrAsync(DtoAnsprechpartner ansprechpartner, string adresskuerzel);

        Task<DtoAnsprechpartner> LoadAnsprechpartnerByIdAsync(int ansprechpartnerId);

        Task<IEnumerable<DtoAnsprechpartner>> LoadAnsprechpartnerByIdsAsync(IEnumerable<long> ansprechpartnerIds);

        Task SaveAnsprechpartnerAsync(DtoAnsprechpartner ansprechpartner);

        Task RemoveAnsprechpartnerAsync(int ansprechpartnerId);

        Task<IEnumerable<DtoSelekt>> LoadSelektsAsync();

        Task<IEnumerable<DtoAnrede>> LoadAnredenAsync();

        Task<IEnumerable<DtoBriefanrede>> LoadBriefAnredenAsync();

        /// <summary>
        /// Maps Adressart values to int arrays that hold RGB background colour values.
        /// </summary>
        Task<IDictionary<Adressart, int[]>> LoadAdressartHintergrundfarbenRgbAsync();
    }
}
