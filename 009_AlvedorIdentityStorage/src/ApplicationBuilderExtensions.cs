/*
 * Builds the identity pipeline in a fixed order. The relay middleware first sets IdentityServer's
 * origin and base path and rewrites the request path; CORS and mutual TLS token endpoint handling
 * follow. IdentityServer's middleware comes last, so it sees the rewritten request.
 */
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using IdentityServer4.Extensions;
using IdentityServer4.Hosting;
using IdentityModel;
using Microsoft.IdentityModel.Logging;
using Alvedor.Api.Web.Dtos;

namespace Alvedor.Identity.Storage
{
    public static class ApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseAlvedorIdentityServer(this IApplicationBuilder app)
        {
            // Lets IdentityModel put personal data, such as token contents, into its exception and
            // log messages.
            IdentityModelEventSource.ShowPII = true;

            app.UseMiddleware<RelayBasePathMiddleware>();
            app.ConfigureCors();
            app.UseMiddleware<MutualTlsTokenEndpointMiddleware>();
            app.UseMiddleware<IdentityServerMiddleware>();
            return app;
        }
    }
}
