/*
 * Answers whether a license covers a client's program module in two ways. Locally, it maps the
 * client id to a module name, looks that name up in the license's Modules list and, if asked,
 * checks that the user is listed there. Remotely, it passes the online-contract and
 * external-module questions unchanged to the two server connectors, which return the answer.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Model;

namespace Alvedor.Api.Service.Security;

/// <summary>
/// Prüft Programmmodule einer Lizenz: lokal aus der Lizenz, Onlinevertrag und externe Module beim Lizenzserver.
/// </summary>
internal class LicenseModuleValidator : ILicenseModuleValidator
{
    private readonly IClientLicensemodulMapper _clientLicensemodulMapper;
    private readonly ILicenseServerConnector _licenseServerConnector;
    private readonly IWebLicensesServerConnector _webLicensesServerConnector;

    public LicenseModuleValidator(
        IClientLicensemodulMapper clientLicensemodulMapper,
        ILicenseServerConnector licenseServerConnector,
        IWebLicensesServerConnector webLicensesServerConnector)
    {
        _clientLicensemodulMapper = clientLicensemodulMapper;
        _licenseServerConnector = licenseServerConnector;
        _webLicensesServerConnector = webLicensesServerConnector;
    }

    /// <summary>Das Modul des Clients (oder das Modul mit diesem Namen) ist lizenziert.</summary>
    public bool LicenseValid(License license, string clientId)
    {
        return FindModule(license, clientId) != null;
    }

    /// <summary>Das Modul ist lizenziert und dem Benutzer zugeordnet.</summary>
    public bool LicenseValid(License license, string clientId, string user)
    {
        // A missing module, or a found module that lacks the user, gives false. User names are
        // compared ignoring case under the current culture, so a null user matches only a null
        // entry.
        return FindModule(license, clientId)?.Users.Any(u => string.Equals(u, user, StringComparison.CurrentCultureIgnoreCase)) ?? false;
    }

    public Task<bool> OnlineVertragValidAsync(string licenseKey)
    {
        return _licenseServerConnector.IsOnlineVertragValidAsync(licenseKey);
    }

    public Task<bool> IsExternalProgramModuleValidAsync(string licenseKey, string programModuleName)
    {
        return _webLicensesServerConnector.IsExternalProgramModuleValidAsync(licenseKey, programModuleName);
    }

    private LicenseModule FindModule(License license, string clientId)
    {
        string programModule = _clientLicensemodulMapper.MapToProgramModule(clientId);
        // A null license or a null Modules list gives null instead of throwing. If two module
        // names differ only in case, the first one wins. If the mapper returns null, only a module
        // whose Name is null matches.
        return license?.Modules?.FirstOrDefault(m => string.Equals(m.Name, programModule, StringComparison.CurrentCultureIgnoreCase));
    }
}
