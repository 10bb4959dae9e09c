/*
 * Produces the proxy for the named client's handler.
 */
using System.Net;

namespace Alvedor.Api.Web.WebConnect
{
    public interface IWebProxyFactory
    {
        IWebProxy Create();
    }
}
