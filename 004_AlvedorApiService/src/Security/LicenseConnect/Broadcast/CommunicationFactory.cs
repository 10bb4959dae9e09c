/*
 * Locates a license server by broadcasting a fixed discovery text to the configured discovery
 * port, then waits up to five seconds for the first reply. The replying host's address, combined
 * with the configured server port, forms the HTTP base address. When no reply arrives in time, an
 * InvalidOperationException names the discovery port.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Alvedor.Api.Service.Security.LicenseConnect.Broadcast.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;

namespace Alvedor.Api.Service.Security.LicenseConnect.Broadcast;

/// <summary>
/// Sucht den Lizenzserver im lokalen Subnetz: UDP-Broadcast an den DiscoveryPort, der Server antwortet dem Absender.
/// </summary>
public class CommunicationFactory : ICommunicationFactory
{
    public const string DiscoveryMessage = "ALVEDOR_LICENSESERVER_DISCOVERY";
    private static readonly TimeSpan ResponseTimeout = TimeSpan.FromSeconds(5);

    private readonly ILicenseSettings _licenseSettings;
    private readonly IUdpClientFactory _udpClientFactory;

    public CommunicationFactory(ILicenseSettings licenseSettings, IUdpClientFactory udpClientFactory)
    {
        _licenseSettings = licenseSettings;
        _udpClientFactory = udpClientFactory;
    }

    /// <summary>Die HTTP-Adresse des antwortenden Lizenzservers (sein Absender, ServerPort).</summary>
    public async Task<Uri> FindServerInLocalSubnet()
    {
        // Port 0 lets the system choose a free local port, and the reply is received on that same
        // port.
        using (IUdpClient udpClient = _udpClientFactory.Create(0))
        {
            udpClient.Send(DiscoveryMessage, new IPEndPoint(IPAddress.Broadcast, _licenseSettings.DiscoveryPort));

            Task<UdpResponse> receive = udpClient.ReceiveAsync();
            // Only the first reply counts. Its payload is ignored, and only the sender's address
            // is used.
            if (await Task.WhenAny(receive, Task.Delay(ResponseTimeout)).ConfigureAwait(false) != receive)
            {
                throw new InvalidOperationException($"Kein Lizenzserver im lokalen Subnetz gefunden (UDP-Port {_licenseSettings.DiscoveryPort}).");
            }

            UdpResponse response = await receive.ConfigureAwait(false);
            return new UriBuilder(Uri.UriSchemeHttp, response.RemoteEndPoint.Address.ToString(), _licenseSettings.ServerPort).Uri;
        }
    }
}
