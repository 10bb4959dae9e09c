/*
 * Asks the license server over HTTP whether a license key has a valid online contract. The request
 * is built from the shared license settings and communication factory, with the key escaped into
 * the query. Only a success status whose body parses as the boolean true counts as valid.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect;
using Alvedor.Api.Service.Security.LicenseConnect.Broadcast.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;

namespace Alvedor.Api.Service.Security;

/// <summary>
/// Fragt den Lizenzserver, ob zum Lizenzschlüssel ein gültiger Onlinevertrag besteht.
/// </summary>
internal class LicenseServerConnector : ILicenseServerConnector
{
    private readonly ILicenseSettings _licenseSettings;
    private readonly ICommunicationFactory _communicationFactory;

    public LicenseServerConnector(ILicenseSettings licenseSettings, ICommunicationFactory communicationFactory)
    {
        _licenseSettings = licenseSettings;
        _communicationFactory = communicationFactory;
    }

    public async Task<bool> IsOnlineVertragValidAsync(string licenseKey)
    {
        // A null or empty key returns false before any request is made.
        if (string.IsNullOrEmpty(licenseKey))
        {
            return false;
        }

        using HttpResponseMessage response = await LicenseServerHttp.GetAsync(_licenseSettings, _communicationFactory, $"onlinevertrag?licenseKey={Uri.EscapeDataString(licenseKey)}");
        // A failure status, a body such as "1" or "yes", or a body of false all give false.
        // bool.TryParse accepts True in any letter case and ignores surrounding whitespace.
        return response.IsSuccessStatusCode && bool.TryParse(await response.Content.ReadAsStringAsync(), out bool valid) && valid;
    }
}
