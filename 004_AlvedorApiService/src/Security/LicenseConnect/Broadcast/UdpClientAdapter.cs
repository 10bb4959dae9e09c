/*
 * Wraps a UdpClient bound to a given local port with broadcast enabled. Sending encodes the text
 * as UTF-8 and sends it as one datagram. Receiving awaits one datagram and keeps only the sender's
 * endpoint. Disposing releases the socket.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Alvedor.Api.Service.Security.LicenseConnect.Broadcast.Contracts;

namespace Alvedor.Api.Service.Security.LicenseConnect.Broadcast;

/// <summary>
/// <see cref="IUdpClient"/> über <see cref="UdpClient"/> (Nachrichten als UTF-8, Broadcast erlaubt).
/// </summary>
public sealed class UdpClientAdapter : IUdpClient
{
    private readonly UdpClient _udpClient;

    public UdpClientAdapter(int localPort)
    {
        _udpClient = new UdpClient(localPort) { EnableBroadcast = true };
    }

    public async Task<UdpResponse> ReceiveAsync()
    {
        UdpReceiveResult result = await _udpClient.ReceiveAsync().ConfigureAwait(false);
        // The received bytes are dropped, so callers learn only who answered.
        return new UdpResponse(result.RemoteEndPoint);
    }

    public void Send(string message, IPEndPoint endPoint)
    {
        byte[] data = Encoding.UTF8.GetBytes(message);
        _udpClient.Send(data, data.Length, endPoint);
    }

    public void Dispose()
    {
        _udpClient.Dispose();
    }
}
