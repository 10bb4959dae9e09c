/*
 * Contract that asynchronously locates a server in the local subnet and returns its Uri.
 */
namespace Alvedor.Api.Service.Security.LicenseConnect.Broadcast.Contracts
{
    public interface ICommunicationFactory
    {
        Task<Uri> FindServerInLocalSubnet();
    }
}
