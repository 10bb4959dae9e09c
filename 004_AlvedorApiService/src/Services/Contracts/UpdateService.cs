/*
 * Declares an update check for a client version string and ClientType, plus two separate ways to
 * start the updater.
 */
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Enums.Core;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IUpdateService
    {
        Task<DtoUpdateInfoLegacy> GetUpdateInfoAsync(string versionText, ClientType clientType);
        Task StartUpdaterManuallyAsync();
        Task StartUpdaterAsync();
    }
}
