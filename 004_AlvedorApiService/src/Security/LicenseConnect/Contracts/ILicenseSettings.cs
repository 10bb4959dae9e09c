/*
 * Settable settings for reaching the license server: a hostname, a discovery port and a server
 * port.
 */
namespace Alvedor.Api.Service.Security.LicenseConnect.Contracts
{
    public interface ILicenseSettings
    {
        string LicenseServerHostname { get; set; }
        int DiscoveryPort { get; set; }

        int ServerPort { get; set; }
    }
}
