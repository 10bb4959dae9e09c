/*
 * Contract for building the credential attached to the named client's handler.
 */
using System.Net;

namespace Alvedor.Api.Web.Contracts;

public interface INetworkCredentialFactory
{
    NetworkCredential Create();
}
