/*
 * Registers the web services and a named HttpClient whose primary handler comes from these
 * factories.
 */
using System.Net.Http;
using Alvedor.Api.Web;
using Alvedor.Api.Web.Registry;
using Alvedor.Api.Web.WebConnect;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Web
{
    // ReSharper disable once UnusedType.Global
    public static class ServiceCollectionExtensions
    {
        public static void AddAlvedorWebCollection(this IServiceCollection services)
        {
            services.AddSingleton<INetworkCredentialFactory, NetworkCredentialFactory>();
            services.AddSingleton<INetworkCredentialSettings, NetworkCredentialSettings>();
            services.AddScoped<IWebProxyFactory, WebProxyFactory>();
            services.AddScoped<IRegistryAdapterOnlineUpdate, RegistryAdapterOnlineUpdate>();
            // The handler callback runs each time the factory builds a handler, so credentials and
            // registry proxy settings are read then, not on every request; redirects are not
            // followed automatically.
            services.AddScoped<IHttpConnect, HttpConnect>().AddHttpClient(IHttpConnect.HttpClientName)
                .ConfigurePrimaryHttpMessageHandler(provider => new HttpClientHandler
                    {
                        AllowAutoRedirect = false, 
                        UseDefaultCredentials = false,
                        Credentials = provider.GetRequiredService<INetworkCredentialFactory>().Create(),
                        Proxy = provider.GetRequiredService<IWebProxyFactory>().Create()
                });
        }
    }
}
