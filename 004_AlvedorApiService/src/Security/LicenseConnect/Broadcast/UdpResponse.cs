using System.Net;

namespace Alvedor.Api.Service.Security.LicenseConnect.Broadcast;

/// <summary>
/// Der Absender einer empfangenen UDP-Nachricht.
/// </summary>
public class UdpResponse
{
    /// <summary>
    /// Holds only the sender; the received payload is not kept.
    /// </summary>
    public UdpResponse(IPEndPoint remoteEndPoint)
    {
        RemoteEndPoint = remoteEndPoint;
    }

    public IPEndPoint RemoteEndPoint { get; }
}
