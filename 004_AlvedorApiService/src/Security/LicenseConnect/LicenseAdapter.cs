/*
 * Fetches the license text from the license server's "license" resource through LicenseServerHttp,
 * which resolves the server address from the settings or by subnet discovery. The body is read
 * before the status check, so a refusal can report the status code, reason and body in its
 * InvalidOperationException. A successful body is returned unchanged, and LicenseConnector then
 * validates and parses it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Alvedor.Api.Service.Security.LicenseConnect.Broadcast.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;

namespace Alvedor.Api.Service.Security.LicenseConnect;

/// <summary>
/// Lädt die Lizenz (XML) vom Lizenzserver.
/// </summary>
public class LicenseAdapter : ILicenseAdapter
{
    private readonly ILicenseSettings _licenseSettings;
    private readonly ICommunicationFactory _communicationFactory;

    public LicenseAdapter(ILicenseSettings licenseSettings, ICommunicationFactory communicationFactory)
    {
        _licenseSettings = licenseSettings;
        _communicationFactory = communicationFactory;
    }

    /// <summary>Die Lizenz als XML; verweigert der Server sie, wird eine <see cref="InvalidOperationException"/> geworfen.</summary>
    public async Task<string> LoadLicenseAsync()
    {
        // Disposing the response releases it once the body has been read.
        using (HttpResponseMessage response = await LicenseServerHttp.GetAsync(_licenseSettings, _communicationFactory, "license").ConfigureAwait(false))
        {
            string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException($"Der Lizenzserver hat die Lizenz verweigert ({(int)response.StatusCode} {response.ReasonPhrase}): {content}");
            }

            return content;
        }
    }
}
