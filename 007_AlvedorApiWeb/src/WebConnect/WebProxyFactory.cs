/*
 * Builds the named client's proxy from the OnlineUpdate registry values. If UseProxyHttp is not
 * "Wahr", it returns a WebProxy with no address. Otherwise ProxyHttpWieFtp chooses which set of
 * keys supplies the address, the port and the credentials: the unsuffixed ones or those ending in
 * "HTTP".
 */
using System.Net;
using Alvedor.Api.Web.Registry;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Web.WebConnect
{
    // ReSharper disable once UnusedType.Global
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
            _logger.LogTrace("{Method} ()", nameof(Create));
            var proxy = new WebProxy();
            var useHttpProxyValue =  _registryAdapterOnlineUpdate.Get("UseProxyHttp");
            var useProxy = useHttpProxyValue.ConvertVb6ValueToBool();
            if (!useProxy)
            {
                return proxy;
            }
            var useProxyFromFtp = _registryAdapterOnlineUpdate.Get("ProxyHttpWieFtp").ConvertVb6ValueToBool();
            // A true ProxyHttpWieFtp means the unsuffixed keys are used.
            return GetWebProxy(useProxyFromFtp);
        }

        private WebProxy GetWebProxy(bool useFtpSettings)
        {
            // true reads "ProxyAddress" and "ProxyPort"; false reads "ProxyAddressHTTP" and
            // "ProxyPortHTTP".
            var suffix = useFtpSettings ? "" : "HTTP";
            // A missing or non-numeric port falls back to 8080.
            return new WebProxy(
                _registryAdapterOnlineUpdate.Get("ProxyAddress" + suffix),
                _registryAdapterOnlineUpdate.Get("ProxyPort" + suffix).ConvertToInt(8080))
            {
                Credentials = GetProxyCredentials(useFtpSettings ? "" : "HTTP")
            };
        }

        private NetworkCredential GetProxyCredentials(string suffix = "")
        {
            // Reads "UseProxyAuth" or "UseProxyAuthHTTP", matching the suffix used for the
            // address.
            var useAuthValue =  _registryAdapterOnlineUpdate.Get("UseProxyAuth" + suffix);
            var useAuth = useAuthValue.ConvertVb6ValueToBool();
            if (!useAuth)
            {
                // When authentication is off, an empty credential is returned instead of null.
                return new NetworkCredential();
            }

            return new NetworkCredential(
                _registryAdapterOnlineUpdate.Get("ProxyUser" + suffix),
                _registryAdapterOnlineUpdate.Get("ProxyPassword" + suffix),
                _registryAdapterOnlineUpdate.Get("ProxyDomain" + suffix));
        }
    }
}
