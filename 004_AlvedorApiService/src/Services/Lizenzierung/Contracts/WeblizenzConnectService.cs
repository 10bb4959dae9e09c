/*
 * Declares license-related calls: an Adresskuerzel lookup with an optional token, Infocenter user
 * management (save, delete, reset, unlock, name check, listing), Mandanten and app data, Warenkorb
 * processing, bundle definitions, and reading and updating license-user mappings.
 */
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Infocenter;
using Alvedor.Api.Service.Dto.Lizenzierung;

namespace Alvedor.Api.Service.Services.Lizenzierung.Contracts
{
    public interface IWeblizenzConnectService
    {
        Task<DtoValue> LoadAdresskuerzelAsync(string token=null);
        Task DeleteBnInfocenterUserAsync(string username);
        Task SaveBnInfocenterUserAsync(DtoInfocenterUser infocenterUser);
        Task<DtoValue> ResetBnInfocenterUserAsync(string username);
        Task UnlockBnInfocenterUserAsync(string username);
        Task<bool> CheckUsernameExistsAsync(string username);
        Task<IEnumerable<DtoInfocenterUser>> LoadBnInfocenterAccountsAsync();
        Task<IEnumerable<string>> LoadMandantenAsync();
        Task<IEnumerable<DtoPwa>> LoadAppDatenAsync();
        /// <summary>
        /// This is the only member without the Async suffix, though it still returns a Task.
        /// </summary>
        Task ProcessWarenkorb(DtoLizenzWarenkorb warenkorb);
        Task<List<DtoBundle>> LoadBundleDefinitionenAsync();
        Task<IEnumerable<DtoLizenzUserMapping>> LoadLizenzUserMappingAsync();
        Task UpdateLizenzUserMappingAsync(List<DtoLizenzUserMapping> lizenzUserMapping);
    }
}
