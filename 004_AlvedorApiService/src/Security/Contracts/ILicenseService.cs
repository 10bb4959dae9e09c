/*
 * Async license checks by client and user, by scope, and for MobMonteurV2 per user, where the
 * batch form returns a user-to-bool dictionary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Security.Contracts
{
    public interface ILicenseService
    {
        Task<bool> LicenseValidAsync(string clientId, string user);
        Task<bool> ValidateScopeAsync(string scope, string user);
        Task<bool> IsUserMobMonteurV2LicensedAsync(string user);
        Task<Dictionary<string, bool>> AreUsersMobMonteurV2LicensedAsync(IEnumerable<string> users);
    }
}
