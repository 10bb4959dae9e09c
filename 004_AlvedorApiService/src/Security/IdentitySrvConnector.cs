/*
 * Obtains access tokens from the identity server's token endpoint in two ways. The first is a
 * password grant whose user name and password are the license key and the extended hardware
 * parameters from the license connector. The second is a plain client-credentials request. The
 * shorter password-grant overloads fill scope, client id and secret from the IdentitySrv
 * configuration section. The endpoint comes from the CentralTargets section, with a built-in
 * default when that key is missing. Both kinds of request are sent through IHttpConnect.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
using Alvedor.Api.Web.Contracts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Security;

/// <summary>
/// Tokens vom (älteren) Identity-Server der zentralen Dienste: mit den Hardwareparametern der Lizenz (Passwort-Grant)
/// oder nur mit den Client-Daten (Client-Credentials). Token-Endpunkt und Vorgaben aus der Konfiguration ("IdentitySrv").
/// </summary>
internal class IdentitySrvConnector : IIdentitySrvConnector
{
    private const string DefaultTokenUrl = "https://identity.example/connect/token";

    private readonly ILogger<IdentitySrvConnector> _logger;
    private readonly IConfiguration _configuration;
    private readonly IHttpConnect _httpConnect;
    private readonly ILicenseConnector _licenseConnector;

    public IdentitySrvConnector(ILogger<IdentitySrvConnector> logger, IConfiguration configuration, IHttpConnect httpConnect, ILicenseConnector licenseConnector)
    {
        _logger = logger;
        _configuration = configuration;
        _httpConnect = httpConnect;
        _licenseConnector = licenseConnector;
    }

    /// <summary>
    /// Read on each access rather than stored in the constructor.
    /// </summary>
    private string TokenUrl => _configuration.GetValue("CentralTargets:IdentitySrvTokenUrl", DefaultTokenUrl);

    public Task<string> GetHardwareparameterTokenAsync()
        => GetHardwareparameterTokenAsync(_configuration["IdentitySrv:Scope"], _configuration["IdentitySrv:ClientId"]);

    public Task<string> GetHardwareparameterTokenAsync(string scope, string clientId)
        => GetHardwareparameterTokenAsync(scope, clientId, _configuration["IdentitySrv:ClientSecret"]);

    public async Task<string> GetHardwareparameterTokenAsync(string scope, string clientId, string clientSecret)
    {
        _logger.LogTrace("{Method} ({scope}, {clientId})", nameof(GetHardwareparameterTokenAsync), scope, clientId);

        // The license is loaded first, so a missing or invalid license fails before the token
        // endpoint is contacted.
        var license = await _licenseConnector.GetLicenseAsync();
        // The fields are form-URL-encoded. A null secret is replaced by an empty string so the
        // field is still sent.
        using var content = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            { "grant_type", "password" },
            { "scope", scope },
            { "client_id", clientId },
            { "client_secret", clientSecret ?? string.Empty },
            { "username", license.LicenseKey },
            { "password", license.HardwareParamsExtended }
        });
        // The encoded form is read back as text because the call to the older server takes the
        // request body as a string.
        return await _httpConnect.GetAccessTokenFromOldIdSrvAsync(TokenUrl, await content.ReadAsStringAsync());
    }

    public async Task<string> GetBearerTokenAsync(string scope, string clientId, string clientSecret)
    {
        _logger.LogTrace("{Method} ({scope}, {clientId})", nameof(GetBearerTokenAsync), scope, clientId);

        return (await _httpConnect.RequestClientCredentialsTokenAsync(scope, clientId, clientSecret, TokenUrl)).AccessToken;
    }
}
