/*
 * Builds the proxy for the named HTTP client from online-update registry values. Create returns an
 * empty WebProxy unless UseProxyHttp reads "Wahr". Otherwise GetWebProxy uses either the
 * unsuffixed keys or the keys ending in "HTTP", depending on ProxyHttpWieFtp, and reads the
 * address, the port and, through GetProxyCredentials, optional credentials.
 */
using System.Net;
using Alvedor.Api.Web.Contracts;
using Alvedor.Api.Web.Extensions;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Web.Services.WebConnect;

internal class WebProxyFactory : IWebProxyFactory
{
    private readonly ILogger<WebProxyFactory> _logger;
    private readonly IRegistryAdapterOnlineUpdate _registryAdapterOnlineUpdate;

    public WebProxyFactory(ILogger<WebProxyFactory> logger, IRegistryAdapterOnlineUpdate registryAdapterOnlineUpdate)
    {
        _logger = logger;
        _registryAdapterOnlineUpdate = registryAdapterOnlineUpdate;
    }

    public IWebProxy Create()
    {
        _logger.LogTrace("{Method} ()",
            nameof(Create));

        var webProxy = new WebProxy();

        var useProxyHttp = _registryAdapterOnlineUpdate.Get("UseProxyHttp");

        // if not using a proxy then return an empty web proxy (so no proxy will be used).
        if (!useProxyHttp.ConvertVb6ValueToBool())
        {
            return webProxy;
        }

        var useFtpSettings = _registryAdapterOnlineUpdate.Get("ProxyHttpWieFtp").ConvertVb6ValueToBool();
        return GetWebProxy(useFtpSettings);
    }
    private WebProxy GetWebProxy(bool useFtpSettings)
    {
        // Example: a ProxyHttpWieFtp value other than "Wahr" selects ProxyAddressHTTP and
        // ProxyPortHTTP; "Wahr" selects ProxyAddress and ProxyPort.
        var suffix = useFtpSettings ? "" : "HTTP";

        // A missing or non-numeric port falls back to 8080.
        var ret = new WebProxy(_registryAdapterOnlineUpdate.Get("ProxyAddress" + suffix),
            _registryAdapterOnlineUpdate.Get("ProxyPort" + suffix).ConvertToInt(8080))
        {
            Credentials = GetProxyCredentials(useFtpSettings ? "" : "HTTP")
        };

        return ret;
    }

    private NetworkCredential GetProxyCredentials(string suffix = "")
    {
        var useAuthAtt = "UseProxyAuth" + suffix;
        // Unless UseProxyAuth plus the suffix reads "Wahr", an empty credential is returned and
        // the user, password and domain keys are not read.
        if (!_registryAdapterOnlineUpdate.Get(useAuthAtt).ConvertVb6ValueToBool())
        {
            return new NetworkCredential();
        }

        var proxyUserAtt = "ProxyUser" + suffix;
        var proxyPassAtt = "ProxyPassword" + suffix;
        var proxyDomainAtt = "ProxyDomain" + suffix;
        var ret = new NetworkCredential(
            _registryAdapterOnlineUpdate.Get(proxyUserAtt),
            _registryAdapterOnlineUpdate.Get(proxyPassAtt),
            _registryAdapterOnlineUpdate.Get(proxyDomainAtt));
        return ret;
    }
}
