/*
 * Sends GET requests to the license server through one static HttpClient with a 30-second timeout,
 * resolving the base address on every call. An empty host setting triggers subnet discovery. An
 * absolute http or https URL is used as is. Any other text is taken as a host name and combined
 * with the configured server port over HTTP.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Alvedor.Api.Service.Security.LicenseConnect.Broadcast.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;

namespace Alvedor.Api.Service.Security.LicenseConnect;

/// <summary>
/// HTTP-Anfragen an den Lizenzserver, dessen Adresse aus den Einstellungen oder der Suche im Subnetz kommt.
/// </summary>
internal static class LicenseServerHttp
{
    private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

    public static async Task<HttpResponseMessage> GetAsync(ILicenseSettings settings, ICommunicationFactory communicationFactory, string relativeUrl)
    {
        Uri server = await GetServerUriAsync(settings, communicationFactory).ConfigureAwait(false);
        return await Client.GetAsync(new Uri(server, relativeUrl)).ConfigureAwait(false);
    }

    private static async Task<Uri> GetServerUriAsync(ILicenseSettings settings, ICommunicationFactory communicationFactory)
    {
        string hostname = settings.LicenseServerHostname?.Trim();
        Uri server;
        if (string.IsNullOrEmpty(hostname))
        {
            server = await communicationFactory.FindServerInLocalSubnet().ConfigureAwait(false);
        }
        else if (Uri.TryCreate(hostname, UriKind.Absolute, out Uri url) && (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps))
        {
            // Schreibweise der bnContrl.ini (LicServer), z. B. "http://lizenzserver:20000"
            server = url;
        }
        else
        {
            server = new UriBuilder(Uri.UriSchemeHttp, hostname, settings.ServerPort).Uri;
        }

        // A trailing slash is ensured so that a relative path like "license" is appended to the
        // base. Without it, a base ending in a path segment such as "api" would have that segment
        // replaced by "license".
        return server.AbsoluteUri.EndsWith("/") ? server : new Uri(server.AbsoluteUri + "/");
    }
}
