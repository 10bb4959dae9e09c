/*
 * Declares the asynchronous operations for Anlage, Gruppenanlage and Rahmenanlage records, each
 * addressed by an anlagenNr string: loading, saving, deleting and searching. It also covers
 * pictures, special prices, setup data and a structure directory. Merge and Separate pairs link or
 * unlink an Anlage with a Gruppenanlage, a Gruppenanlage with a Rahmenanlage, and an Anlage with a
 * project. Every member returns a Task.
 */
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen.Struktur;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts
{
    public interface IWartungService
    {
        Task<DtoAnlage> LoadAnlageAsync(string anlagenNr);

        Task<DtoGruppenanlage> LoadGruppenanlageAsync(string anlagenNr);

        Task<DtoRahmenanlage> LoadRahmenanlageAsync(string anlagenNr);

        Task<IEnumerable<DtoSearchResultWartung>> SearchAsync(string searchTerm);

        Task<IEnumerable<string>> LoadSelektsAsync();

        Task<IEnumerable<string>> LoadBrennstoffartenAsync();

        /// <summary>
        /// A picture can be fetched in two ways: by bildId with only the Anlagenart, or by its
        /// bildIndex position under a given anlagenNr and Anlagenart.
        /// </summary>
        Task<DtoAnlagenBildUpload> LoadAnlagenbildByIdAsync(Anlagenart art, int bildId);

        Task<DtoAnlagenBildUpload> LoadAnlagenbildByIndexAsync(string anlagenNr, Anlagenart art, int bildIndex);

        Task<int> SaveAnlagenbildAsync(string anlagenNr, Anlagenart anlagenart, DtoAnlagenBildUpload dtoAnlagenBildUpload);

        Task SaveAnlagenbildBezeichnungAsync(string anlagenNr, Anlagenart art, int bildnummer, string bezeichnung);

        Task DeleteAnlagenbildAsync(string anlagenNr, Anlagenart art, int bildnummer);

        /// <summary>
        /// The three Save methods return a string, while the matching Delete methods take only the
        /// anlagenNr.
        /// </summary>
        Task<string> SaveAnlageAsync(DtoAnlage wartungsanlage);

        Task DeleteAnlageAsync(string anlagenNr);

        Task<string> SaveRahmenanlageAsync(DtoRahmenanlage rahmenanlage);

        Task DeleteRahmenanlageAsync(string anlagenNr);

        Task<string> SaveGruppenanlageAsync(DtoGruppenanlage gruppenanlage);

        Task DeleteGruppenanlageAsync(string anlagenNr);

        /// <summary>
        /// A call with no argument passes the default rahmenAnlagenNr of "".
        /// </summary>
        Task<DtoAnlagenStrukturVerzeichnis> LoadAnlagenstrukturVerzeichnisAsync(string rahmenAnlagenNr = "");

        /// <summary>
        /// Overload resolution picks this form whenever an Anlagenart and an anlagenNr are both
        /// given.
        /// </summary>
        Task<DtoAnlagenStrukturVerzeichnis> LoadAnlagenstrukturVerzeichnisAsync(Anlagenart anlagenart, string anlagenNr);

        Task<DtoSetup> GetSetupAsync();

        Task SaveSonderPreiseAsync(Anlagenart anlagenart, string anlagenNr, IEnumerable<DtoSonderpreis> sonderpreise);

        Task MergeAnlageGruppenanlageAsync(string anlagenNr, string gruppenanlagenNr);

        Task SeparateAnlageGruppenanlageAsync(string anlagenNr);

        /// <summary>
        /// This method and SeparateGruppeRahmenanlage lack the Async suffix but still return a Task
        /// and must be awaited.
        /// </summary>
        Task MergeGruppeRahmenanlage(string gruppenanlagenNr, string rahmenanlagenNr);

        Task SeparateGruppeRahmenanlage(string gruppenanlagenNr);

        Task<IEnumerable<DtoSearchResultWartung>> SearchGruppenanlagenAsync(string searchTerm);

        Task<IEnumerable<DtoSearchResultWartung>> SearchRahmenanlagenAsync(string searchTerm);

        Task MergeAnlageProjektAsync(string anlagenNr, string projektNr);

        Task SeparateAnlageProjektAsync(string anlagenNr, string projektNr);

        Task SaveAnlagenPropertiesAsync(IList<DtoAnlageInfo> anlagenInfo, DtoAnlageParameter parameter);

        Task<IEnumerable<DtoSonderpreis>> LoadSonderPreiseAsync(IList<DtoAnlageInfo> anlagen);

        Task<IEnumerable<DtoAnlageListungDruckInfos>> LoadAnlagenDruckInfosAsync(DtoAnlageListungFilter filter);

        Task<IEnumerable<DtoSearchResultWartung>> LoadAnlagenAsync(IList<DtoAnlageInfo> anlagenInfo);

        /// <summary>
        /// offset and count are nullable and optional, and both are null when omitted.
        /// </summary>
        Task<IEnumerable<DtoSearchResultWartungWithLatestActiveVertrag>> LoadAnlageZuAdresseAsync(string adresskuerzel, int? offset = null, int? count = null);
    }
}
