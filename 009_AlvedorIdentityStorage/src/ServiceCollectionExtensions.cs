/*
 * Registers the identity server and what it depends on. It sets the SameSite cookie handling and
 * configures two option types, one for the relay middleware and one for the redirect validator,
 * from a single relay configuration. It adds two EF Core contexts on SQL Server that share the
 * identity connection string. IdentityServer is added with the custom redirect validator and
 * stores, EF-backed configuration and an operational store. The relay configuration is captured by
 * the option lambdas, so AuthorityUrlComputed is read when each option object is first built, not
 * at registration.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Alvedor.Identity.Storage;
using Alvedor.Identity.Storage.Database;
using ConfigurationDbContext = IdentityServer4.EntityFramework.DbContexts.ConfigurationDbContext;
using Alvedor.Identity.Storage.Database.Contracts;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.EntityFrameworkCore;
using IdentityServer4.Extensions;
using IdentityServer4.Configuration;
using Alvedor.Api.Web.Dtos;

namespace Alvedor.Identity.Storage
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddAlvedorIdentityServer(this IServiceCollection services, DtoRelayConfig relayConfig)
        {
            services.ConfigureNonBreakingSameSiteCookies();
            services.Configure<RelayBasePathMiddlewareOptions>(o =>
            {
                // The authority URL becomes the public origin that RelayBasePathMiddleware hands
                // to IdentityServer.
                o.PublicOrigin = relayConfig.AuthorityUrlComputed;
            });

            services.Configure<AlvedorRedirectUriValidatorOptions>(o =>
            {
                o.RelayConfig = relayConfig;
            });
            services
                .AddDbContext<ConfigurationDbContext>((provider, options) =>
                {
                    // The connection string helper is resolved from the container each time a
                    // context's options are built, so both contexts point at the same identity
                    // database.
                    options.UseSqlServer(provider.GetRequiredService<Alvedor.Api.Model.EntityFramework.Contracts.IDbConnectionStringHelper>().GetIdentityConnectionString());
                    options.EnableDetailedErrors(true);
                })
                .AddDbContext<IPersistedGrantDbContext, PersistedGrantDbContext>((provider, options) =>
                {
                    options.UseSqlServer(provider.GetRequiredService<Alvedor.Api.Model.EntityFramework.Contracts.IDbConnectionStringHelper>().GetIdentityConnectionString());
                    options.EnableDetailedErrors(true);
                })
                   .AddIdentityServer(options =>
                   {
                       // The sign-in cookie lasts 30 days and is renewed while the user stays
                       // active.
                       options.Authentication.CookieLifetime = TimeSpan.FromDays(30);
                       options.Authentication.CookieSlidingExpiration = true;
                   })
                   .AddRedirectUriValidator<AlvedorRedirectUriValidator>()
                   .AddConfigurationStore<ConfigurationDbContext>()
                   .AddClientStore<AlvedorClientStore>()
                   .AddResourceStore<AlvedorResourceStore>()
                   .AddOperationalStore<PersistedGrantDbContext>(options =>
                   {
                       options.EnableTokenCleanup = true;
                       // The interval is in seconds, so one hour gives 3600.
                       options.TokenCleanupInterval = (int)TimeSpan.FromHours(1).TotalSeconds;
                   })
                   .AddDeveloperSigningCredential();

            return services;
        }

        static IServiceCollection ConfigureNonBreakingSameSiteCookies(this IServiceCollection services)
        {
            services.Configure<CookiePolicyOptions>(options =>
            {
                // Unspecified keeps the cookie policy from raising any cookie's SameSite value.
                // The per-cookie hooks below can still lower None.
                options.MinimumSameSitePolicy = SameSiteMode.Unspecified;
                options.OnAppendCookie = cookieContext =>
                    CheckSameSite(cookieContext.Context, cookieContext.CookieOptions);
                options.OnDeleteCookie = cookieContext =>
                    CheckSameSite(cookieContext.Context, cookieContext.CookieOptions);
            });

            return services;
        }

        static void CheckSameSite(HttpContext httpContext, CookieOptions options)
        {
            // Only cookies marked None are changed. For clients matched by DisallowsSameSiteNone,
            // the value becomes Unspecified, so no SameSite attribute is sent.
            if (options.SameSite == SameSiteMode.None)
            {
                var userAgent = httpContext.Request.Headers["User-Agent"].ToString();
                if (DisallowsSameSiteNone(userAgent))
                {
                    options.SameSite = SameSiteMode.Unspecified;
                }
            }
        }

        /// <summary>
        /// Matches by substring on the User-Agent header; an absent header gives an empty string
        /// and returns false.
        /// </summary>
        static bool DisallowsSameSiteNone(string userAgent)
        {
            if (userAgent.Contains("CPU iPhone OS 12") ||userAgent.Contains("iPad; CPU OS 12"))
            {
                return true;
            }
            // Chrome on macOS also contains "Safari" but has no "Version/" token, so this branch
            // catches only Safari itself on 10.14.
            if (userAgent.Contains("Safari") && userAgent.Contains("Macintosh; Intel Mac OS X 10_14") && userAgent.Contains("Version/"))
            {
                return true;
            }
            // Matches any Chrome major version beginning with 5 or 6: "Chrome/67.0" returns true,
            // "Chrome/80.0" returns false.
            if (userAgent.Contains("Chrome/5") || userAgent.Contains("Chrome/6"))
            {
                return true;
            }
            if (userAgent.Contains("Android 10") && userAgent.Contains("Mozilla/5.0"))
            {
                return true;
            }
            return false;
        }
    }
}
