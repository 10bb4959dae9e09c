/*
 * Builds a NetworkCredential from the user name, password and domain in
 * INetworkCredentialSettings.
 */
using System.Net;
using Alvedor.Api.Web.Contracts;

namespace Alvedor.Api.Web.Services.WebConnect
{
    // ReSharper disable once UnusedType.Global
    public class NetworkCredentialFactory : INetworkCredentialFactory
    {
        private readonly INetworkCredentialSettings _networkCredentialSettings;

        public NetworkCredentialFactory(INetworkCredentialSettings networkCredentialSettings)
        {
            _networkCredentialSettings = networkCredentialSettings;
        }

        public NetworkCredential Create()
        {
            // A new instance is created on each call, holding whatever values the settings return
            // at that moment.
            return new NetworkCredential(
                _networkCredentialSettings.UserName,
                _networkCredentialSettings.Password,
                _networkCredentialSettings.Domain);
        }
    }
}
