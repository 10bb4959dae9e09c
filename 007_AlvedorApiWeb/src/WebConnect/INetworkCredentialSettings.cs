/*
 * Supplies the parts of a network credential.
 */
namespace Alvedor.Api.Web.WebConnect
{
    public interface INetworkCredentialSettings
    {
        string UserName { get; }
        string Password { get; }
        string Domain { get; }
    }
}
