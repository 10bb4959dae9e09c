/*
 * Works out the identity authority URL, optionally through a relay. BuildAuthorityUrlAsync reads
 * Identity:LinkId, Identity:TargetName and Identity:BaseUri from configuration. When a link id is
 * set and the base URI is not the local development address, it fetches the relay link
 * configuration via GetRelayConfigAsync. A failed lookup falls back to the configured base URI.
 */
using System.Net.Http.Headers;
using Alvedor.Api.Web.Contracts;
using Alvedor.Api.Web.Dtos;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Alvedor.Api.Web.Services;

internal class RelayConnectService : IRelayConnectService
{
    private readonly ILogger<RelayConnectService> _logger;
    private readonly IConfiguration _configuration;
    private readonly IHttpClientFactory _httpClientFactory;

    private const string DevIdentityBaseUri = "http://localhost:5000";

    public RelayConnectService(ILogger<RelayConnectService> logger, IConfiguration configuration,
        IHttpClientFactory httpClientFactory)
    {
        _logger = logger;
        _configuration = configuration;
        _httpClientFactory = httpClientFactory;
    }

    public async Task<DtoRelayConfig> BuildAuthorityUrlAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(BuildAuthorityUrlAsync));
        var linkId = _configuration.GetValue<string>("Identity:LinkId");
        var targetName = _configuration.GetValue<string>("Identity:TargetName");
        var baseUri = _configuration.GetValue<string>("Identity:BaseUri");
        if (baseUri == DevIdentityBaseUri || string.IsNullOrEmpty(linkId))
        {
            return new DtoRelayConfig
            {
                AuthorityUrlComputed = baseUri
            };
        }

        var relayConfig = await GetRelayConfigAsync(linkId);

        if (relayConfig == null)
        {
            return new DtoRelayConfig
            {
                AuthorityUrlComputed = baseUri
            };
        }

        relayConfig.AuthorityUrlComputed =
            $"{relayConfig.AuthorityUrl}/relay/{linkId.ToLower()}/{targetName.ToLower()}";

        return relayConfig;
    }

    public async Task<DtoRelayConfig> GetRelayConfigAsync(string linkId)
    {
        _logger.LogTrace("{Method} ({linkId})",
            nameof(GetRelayConfigAsync),
            linkId);

        using var httpClient = _httpClientFactory.CreateClient(IHttpConnect.HttpClientName);
        // The built-in URL is used only when Relay:LinkConfigUrl is absent from configuration.
        var linkConfigUrl = _configuration.GetValue("Relay:LinkConfigUrl", "https://loadbalancer.vendor.example/Relay/LinkConfig");
        var response = await httpClient.GetAsync(linkConfigUrl + "?linkId=" + linkId);
        if (!response.IsSuccessStatusCode)
        {
            // A non-success status returns null, which BuildAuthorityUrlAsync treats as the
            // fallback case; connection failures still throw from GetAsync.
            return null;
        }

        return JsonConvert.DeserializeObject<DtoRelayConfig>(await response.Content.ReadAsStringAsync());
    }
}
