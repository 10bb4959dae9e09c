/*
 * Disposable UDP client contract that sends a string message to an endpoint and asynchronously
 * receives a UdpResponse.
 */
using System.Net;

namespace Alvedor.Api.Service.Security.LicenseConnect.Broadcast.Contracts
{
    public interface IUdpClient : IDisposable
    {
        Task<UdpResponse> ReceiveAsync();
        void Send(string message, IPEndPoint endPoint);
    }
}
