/*
 * Produces the credentials given to the named client's handler.
 */
using System.Net;

namespace Alvedor.Api.Web.WebConnect
{
    public interface INetworkCredentialFactory
    {
        NetworkCredential Create();
    }
}
