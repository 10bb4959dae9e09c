/*
 * Contract for the user name, password and domain of a network credential.
 */
namespace Alvedor.Api.Web.Contracts;

public interface INetworkCredentialSettings
{
    string UserName { get; }
    string Password { get; }
    string Domain { get; }
}
