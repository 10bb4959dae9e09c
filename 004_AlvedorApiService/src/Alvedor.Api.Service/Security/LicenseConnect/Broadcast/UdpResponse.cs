using System.Net;

namespace Alvedor.Api.Service.Security.LicenseConnect.Broadcast;

/// <summary>
/// Eine empfangene UDP-Nachricht und ihr Absender.
/// </summary>
public class UdpResponse
{
    public UdpResponse(string message, IPEndPoint remoteEndPoint)
    {
        Message = message;
        RemoteEndPoint = remoteEndPoint;
    }

    public string Message { get; }

    public IPEndPoint RemoteEndPoint { get; }
}
