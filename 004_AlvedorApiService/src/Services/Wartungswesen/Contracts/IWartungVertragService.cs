/*
 * Declares asynchronous Vertrag operations: loading by anlagenNr and Anlagenart, by id, by Auftrag
 * number, for a list of Anlagen or through a filter, plus saving, deleting, amount updates, print
 * data and a filtered count. SaveVertragAsync returns an int, and the amount, delete and by-id
 * methods take an int vertragId.
 */
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen.VertragDruck;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts
{
    public interface IWartungVertragService
    {
        Task<IEnumerable<DtoVertrag>> LoadVertraegeAsync(string anlagenNr, Anlagenart art);

        /// <summary>
        /// Single-result form; LoadAktiveVertraegeAsync takes the same inputs and returns a
        /// collection.
        /// </summary>
        Task<DtoVertrag> LoadAktiverVertragAsync(string anlagenNr, Anlagenart art);

        Task<IEnumerable<DtoVertrag>> LoadAktiveVertraegeAsync(string anlagenNr, Anlagenart art);

        Task<IEnumerable<DtoVertragAnlage>> LoadVertraegeFilterAsync(DtoVertragFilter filter);

        Task<IEnumerable<DtoVertrag>> LoadAnlagenVertraegeAsync(IList<DtoAnlageInfo> anlagen);

        Task<int> SaveVertragAsync(DtoVertrag vertrag);

        Task SaveVertragBetragAsync(int vertragId, decimal betrag);

        Task SaveVertragerhoehungBetragAsync(int vertragId, decimal betrag);

        Task DeleteVertragAsync(int vertragId);

        Task<IEnumerable<string>> LoadVertragSelektsAsync();

        Task<IEnumerable<DtoVertragDruckInfo>> LoadVertragDruckInfosAsync(DtoVertragDruckParams vertragDruckParams);

        Task<DtoVertrag> LoadVertragByIdAsync(int vertragId);

        Task<DtoVertrag> LoadVertragByAuftragNrAsync(string auftragNr);

        /// <summary>
        /// The count comes wrapped in a DtoValue&lt;int&gt;. rechnungszyklus, abteilungsNr and
        /// selekt may be null, but letzterTagFaelligkeitsMonat is required.
        /// </summary>
        Task<DtoValue<int>> CountVetraegeWithFilterAsync(DateTime letzterTagFaelligkeitsMonat, int? rechnungszyklus, int? abteilungsNr, string? selekt);
    }
}
