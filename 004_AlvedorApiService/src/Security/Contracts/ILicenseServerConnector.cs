/*
 * Asks asynchronously whether the online contract of a license key is valid.
 */
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Security.Contracts
{
    public interface ILicenseServerConnector
    {
        Task<bool> IsOnlineVertragValidAsync(string licenseKey);
    }
}
