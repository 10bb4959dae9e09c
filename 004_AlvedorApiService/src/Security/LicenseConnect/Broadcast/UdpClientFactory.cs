using Alvedor.Api.Service.Security.LicenseConnect.Broadcast.Contracts;

namespace Alvedor.Api.Service.Security.LicenseConnect.Broadcast;

/// <summary>
/// Each call opens a new socket; the caller owns the client and must dispose it.
/// </summary>
public class UdpClientFactory : IUdpClientFactory
{
    /// <summary>Ein UDP-Client, lokal gebunden an <paramref name="serverPort"/> (0: ein freier Port).</summary>
    public IUdpClient Create(int serverPort)
    {
        return new UdpClientAdapter(serverPort);
    }
}
