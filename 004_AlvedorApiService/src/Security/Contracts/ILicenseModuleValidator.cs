/*
 * Checks a License per client id, optionally also per user, and asynchronously checks a license
 * key's online contract or an external program module.
 */
using System.Threading.Tasks;
using Alvedor.Api.Service.Security.LicenseConnect.Model;

namespace Alvedor.Api.Service.Security.Contracts
{
    public interface ILicenseModuleValidator
    {
        bool LicenseValid(License license, string clientId);

        bool LicenseValid(License license, string clientId, string user);

        Task<bool> OnlineVertragValidAsync(string licenseKey);

        Task<bool> IsExternalProgramModuleValidAsync(string licenseKey, string programModuleName);
    }
}
