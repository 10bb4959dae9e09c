using System;
using Alvedor.Api.Service.Security.Contracts;

namespace Alvedor.Api.Service.Security;

/// <summary>
/// Ordnet einer Client-Id (Desktop- und Connect-Clients) ihr Programmmodul zu; andere Namen sind schon Modulnamen.
/// </summary>
internal class ClientLicensemodulMapper : IClientLicensemodulMapper
{
    public string MapToProgramModule(string clientId)
    {
        // The id is lowercased before matching, so the AppClientIds constants only match if they
        // are lowercase. Unknown ids and null are returned unchanged.
        return clientId?.ToLowerInvariant() switch
        {
            AppClientIds.WartungswesenDesktop => LicenseModuleNames.Wartungswesen,
            AppClientIds.ProjektampelDesktop => LicenseModuleNames.ProjektampelDesktop,
            AppClientIds.MfrConnect => LicenseModuleNames.MfrConnect,
            AppClientIds.AktivitaetenDesktop => LicenseModuleNames.AktivitaetenManagement,
            _ => clientId
        };
    }
}
