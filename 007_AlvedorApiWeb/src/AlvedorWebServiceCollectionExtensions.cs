/*
 * Registers the web-access services and configures the named HTTP client. That client's primary
 * handler takes its credentials and proxy from the registered factories and does not follow
 * redirects. Only clients requested with IHttpConnect.HttpClientName get this handler.
 */
using Alvedor.Api.Web.Contracts;
using Alvedor.Api.Web.Services;
using Alvedor.Api.Web.Services.Registry;
using Alvedor.Api.Web.Services.WebConnect;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Web;

public static class AlvedorWebServiceCollectionExtensions
{
    public static void AddAlvedorWebCollection(this IServiceCollection services)
    {
        services
            .AddScoped<IHttpConnect, HttpConnect>()
            .AddSingleton<INetworkCredentialSettings, NetworkCredentialSettings>()
            .AddSingleton<INetworkCredentialFactory, NetworkCredentialFactory>()
            .AddScoped<IWebProxyFactory, WebProxyFactory>()
            .AddScoped<IRegistryAdapterOnlineUpdate, RegistryAdapterOnlineUpdate>()
            .AddScoped<IRelayConnectService, RelayConnectService>()
            .AddHttpClient(IHttpConnect.HttpClientName)
            .ConfigurePrimaryHttpMessageHandler(provider =>
                new HttpClientHandler
                {
                    AllowAutoRedirect = false,
                    UseDefaultCredentials = false,
                    Credentials = provider.GetRequiredService<INetworkCredentialFactory>().Create(),
                    Proxy = provider.GetRequiredService<IWebProxyFactory>().Create()
                });
    }
}
