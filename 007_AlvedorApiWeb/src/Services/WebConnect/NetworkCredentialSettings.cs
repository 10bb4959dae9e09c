/*
 * Fixed credential values: a constant user name and password, and an empty domain.
 */
using Alvedor.Api.Web.Contracts;

namespace Alvedor.Api.Web.Services.WebConnect;
internal class NetworkCredentialSettings : INetworkCredentialSettings
{
    public string UserName => "ALVEDOROnlineUpdate";
    public string Password => "<password>";
    public string Domain => "";
}
