/*
 * Contract that creates an IUdpClient for a given server port.
 */
namespace Alvedor.Api.Service.Security.LicenseConnect.Broadcast.Contracts
{
    public interface IUdpClientFactory
    {
        IUdpClient Create(int serverPort);
    }
}
