/*
 * Fetches a token by handing the fixed name "crportalapi" to the Keycloak connector and returning
 * its result unchanged, with no caching or error handling of its own.
 */
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services
{
    public class CrPortalService : ICrPortalService
    {
        private readonly IKeycloakConnector _keycloakConnector;

        public CrPortalService(IKeycloakConnector keycloakConnector)
        {
            _keycloakConnector = keycloakConnector;
        }

        public async Task<string> GetToken()
        {
            return await _keycloakConnector.GetHardwareparameterTokenAsync("crportalapi");
        }
    }
}
