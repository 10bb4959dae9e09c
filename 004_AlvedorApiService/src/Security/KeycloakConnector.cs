using System.Threading.Tasks;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
using Alvedor.Api.Web.Contracts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Security;

/// <summary>
/// Holt beim Keycloak der zentralen Dienste ein Token für einen Scope: angemeldet wird mit dem Lizenzschlüssel und den
/// Hardwareparametern der Lizenz (ohne gültige Lizenz kein Token). Token-Endpunkt und Client aus der Konfiguration.
/// </summary>
internal class KeycloakConnector : IKeycloakConnector
{
    /// <summary>
    /// This is used when CentralTargets:KeycloakTokenUrl is not configured.
    /// </summary>
    private const string DefaultTokenUrl = "https://id.vendor.example/realms/alvedor-prod/protocol/openid-connect/token";

    private readonly ILogger<KeycloakConnector> _logger;
    private readonly IConfiguration _configuration;
    private readonly IHttpConnect _httpConnect;
    private readonly ILicenseConnector _licenseConnector;

    public KeycloakConnector(ILogger<KeycloakConnector> logger, IConfiguration configuration, IHttpConnect httpConnect, ILicenseConnector licenseConnector)
    {
        _logger = logger;
        _configuration = configuration;
        _httpConnect = httpConnect;
        _licenseConnector = licenseConnector;
    }

    /// <summary>
    /// Resource owner password grant: the license key is the user and the extended hardware
    /// parameters are the password, with client id and secret from the Keycloak section. The
    /// license is fetched again on every call. When the license server delivers none or an invalid
    /// one, this throws before any token request is sent.
    /// </summary>
    public async Task<string> GetHardwareparameterTokenAsync(string scope)
    {
        _logger.LogTrace("{Method} ({scope})", nameof(GetHardwareparameterTokenAsync), scope);

        var license = await _licenseConnector.GetLicenseAsync();
        var token = await _httpConnect.RequestResourceOwnerPasswordTokenAsync(scope, _configuration["Keycloak:ClientId"], _configuration["Keycloak:ClientSecret"],
            license.LicenseKey, license.HardwareParamsExtended, _configuration.GetValue("CentralTargets:KeycloakTokenUrl", DefaultTokenUrl));
        // Only the access token is passed on; anything else in the response is dropped.
        return token.AccessToken;
    }
}
