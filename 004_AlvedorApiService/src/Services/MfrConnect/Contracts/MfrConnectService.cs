/*
 * Declares calls for Montageauftraege and their positions (load, add, cancel, delete) and for
 * Zeitmeldungen, plus a setup call.
 */
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Dto.Zeiterfassung;

namespace Alvedor.Api.Service.Services.MfrConnect.Contracts
{
    public interface IMfrConnectService
    {
        /// <summary>
        /// Returns a Task but lacks the Async suffix that the other members use.
        /// </summary>
        Task<DtoZeiterfassungSetup> GetSetup();

        
        Task CancelMontageauftragAsync(int montageauftragId);
        Task<DtoMontageauftrag> LoadMontageauftragAsync(int montageauftragId);
        Task<DtoZeiterfassungResults> AddZeitmeldungAsync(IList<DtoZeitmeldung> zeitmeldungen);
        Task<bool> DeleteZeitmeldungAsync(int zeitbuchungId);
        Task<IEnumerable<DtoMontageauftragPosition>> LoadMontageauftragsPositionenAsync(int montageauftragId);
        /// <summary>
        /// Positions are deleted by a string poskey, and adding a position likewise returns a
        /// string.
        /// </summary>
        Task<bool> DeleteMontageauftragpositionAsync(string poskey);
        Task<int> AddMontageauftragAsync(DtoMontageauftrag montageauftrag);
        Task<string> AddMontageauftragsPositionAsync(int montageauftragId, string montageauftragsNummer, DtoMontageauftragPosition position);
    }
}
