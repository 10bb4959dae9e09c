/*
 * Returns fixed credential values, with no lookup at run time.
 */
namespace Alvedor.Api.Web.WebConnect
{
    internal class NetworkCredentialSettings : INetworkCredentialSettings
    {
        public string UserName => "UpdateUser";
        public string Password => "<password>";
        public string Domain => "";
    }
}
