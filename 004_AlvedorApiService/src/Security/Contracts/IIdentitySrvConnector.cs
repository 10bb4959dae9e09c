/*
 * Fetches tokens as strings, where the hardware-parameter token has three overloads that add
 * scope, client id and secret, and the bearer token needs all three.
 */
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Security.Contracts
{
    public interface IIdentitySrvConnector
    {
        Task<string> GetHardwareparameterTokenAsync();
        Task<string> GetHardwareparameterTokenAsync( string scope, string clientId );
        Task<string> GetHardwareparameterTokenAsync( string scope, string clientId, string clientSecret );
        Task<string> GetBearerTokenAsync( string scope, string clientId, string clientSecret );
    }
}
