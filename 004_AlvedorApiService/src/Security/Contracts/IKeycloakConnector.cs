/*
 * Fetches a hardware-parameter token for one scope, asynchronously, as a string.
 */
using System.Threading.Tasks;
namespace Alvedor.Api.Service.Security.Contracts
{
    public interface IKeycloakConnector
    {
        Task<string> GetHardwareparameterTokenAsync( string scope );
    }
}
