/*
 * Contract for building the proxy used by the named client's handler.
 */
using System.Net;

namespace Alvedor.Api.Web.Contracts;

public interface IWebProxyFactory
{
    IWebProxy Create();
}
