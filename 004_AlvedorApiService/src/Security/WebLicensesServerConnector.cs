/*
 * Asks the web license server over HTTP whether an external program module is enabled for a
 * license key. The request uses the shared license settings and communication factory. The key and
 * module name are each escaped into the query, and only a success status with a body that parses
 * to true counts as enabled.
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
/// Fragt den Weblizenz-Server (LicServer), ob ein externes Programmmodul zum Lizenzschlüssel freigeschaltet ist.
/// </summary>
internal class WebLicensesServerConnector : IWebLicensesServerConnector
{
    private readonly ILicenseSettings _licenseSettings;
    private readonly ICommunicationFactory _communicationFactory;

    public WebLicensesServerConnector(ILicenseSettings licenseSettings, ICommunicationFactory communicationFactory)
    {
        _licenseSettings = licenseSettings;
        _communicationFactory = communicationFactory;
    }

    public async Task<bool> IsExternalProgramModuleValidAsync(string licenseKey, string programModuleName)
    {
        // If either argument is null or empty, false is returned before any request is made.
        if (string.IsNullOrEmpty(licenseKey) || string.IsNullOrEmpty(programModuleName))
        {
            return false;
        }

        using HttpResponseMessage response = await LicenseServerHttp.GetAsync(
            _licenseSettings,
            _communicationFactory,
            $"module?licenseKey={Uri.EscapeDataString(licenseKey)}&programModule={Uri.EscapeDataString(programModuleName)}");
        // Any other status, or a body that is not a boolean, gives false rather than an exception.
        return response.IsSuccessStatusCode && bool.TryParse(await response.Content.ReadAsStringAsync(), out bool valid) && valid;
    }
}
