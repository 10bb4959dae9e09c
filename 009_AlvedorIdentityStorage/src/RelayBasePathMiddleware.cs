/*
 * Adjusts each request before IdentityServer handles it. It hands IdentityServer the public origin
 * from the options and the base path the request arrived with. Then, when the "Identity"
 * configuration section names a relay link and target, it swaps the path base for a relay prefix
 * and strips that prefix from the path. Configuration is read on every request, so relay values
 * are not cached.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using IdentityServer4.Extensions;
using Alvedor.Api.Shared.Exceptions.Configuration;

namespace Alvedor.Identity.Storage
{
    public class RelayBasePathMiddlewareOptions
    {
        public string PublicOrigin { get; set; }
    }

    public class RelayBasePathMiddleware
    {
        readonly ILogger<RelayBasePathMiddleware> _logger;
        readonly RequestDelegate _next;
        readonly IConfiguration _configuration;
        readonly RelayBasePathMiddlewareOptions _options;
        public RelayBasePathMiddleware(ILogger<RelayBasePathMiddleware> logger, RequestDelegate next, IConfiguration configuration, IOptions<RelayBasePathMiddlewareOptions> options)
        {
            // Missing dependencies fail when the pipeline builds the middleware, not on the first
            // request.
            this._logger = logger ?? throw new AlvedorServerConfigurationException("logger is null.");
            this._next = next ?? throw new AlvedorServerConfigurationException("next is null.");
            this._configuration = configuration ?? throw new AlvedorServerConfigurationException("configuration is null.");
            this._options = options?.Value ?? throw new AlvedorServerConfigurationException("options is null.");
        }

        public Task Invoke(HttpContext context)
        {
            HttpRequest originalRequest = context.Request;
            _logger.LogTrace("Request path is: {RequestPath}, path base is: {RequestPathBase}", originalRequest.Path, originalRequest.PathBase);

            // With no origin configured, IdentityServer keeps deriving the origin from the request
            // itself.
            if (!string.IsNullOrWhiteSpace(_options.PublicOrigin))
            {
                context.SetIdentityServerOrigin(_options.PublicOrigin);
            }
            // Uses the path base as it arrived, before the relay prefix replaces it; for example,
            // "/auth/" is passed on as "/auth".
            context.SetIdentityServerBasePath(RemoveTrailingSlash(originalRequest.PathBase.Value));

            originalRequest.PathBase = GetRelayPathBase(originalRequest.PathBase);
            if (!string.IsNullOrEmpty(originalRequest.PathBase))
            {
                if (originalRequest.PathBase.Value != null)
                {
                    if (originalRequest.Path.Value != null)
                    {
                        // Replace removes every occurrence of the path base, not just a leading
                        // one. For example, path "/relay/l1/web/connect/token" with path base
                        // "/relay/l1/web" becomes "/connect/token".
                        originalRequest.Path = new PathString(originalRequest.Path.Value.Replace(originalRequest.PathBase.Value, string.Empty));
                    }
                }
            }
            _logger.LogTrace("Modified request path is: {RequestPath}, path base is: {RequestPathBase}", originalRequest.Path, originalRequest.PathBase);

            return _next(context);
        }

        PathString GetRelayPathBase(PathString originalPathBase)
        {
            IConfigurationSection relay = _configuration.GetSection("Identity");
            // Both LinkId and TargetName must be non-empty; otherwise the incoming path base is
            // returned unchanged.
            if (relay.Exists() && !string.IsNullOrEmpty(relay["LinkId"]) && !string.IsNullOrEmpty(relay["TargetName"]))
            {
                // Both values are lower-cased, so LinkId "L1" and TargetName "Web" give
                // "/relay/l1/web".
                string pathBase = $"/relay/{relay["LinkId"].ToLower()}/{relay["TargetName"].ToLower()}";
                _logger.LogDebug("Modified request path base is: {RequestPathBase}", pathBase);
                return new PathString(pathBase);
            }
            return originalPathBase;
        }

        static string RemoveTrailingSlash(string url)
        {
            // Removes only one trailing slash ("/a//" becomes "/a/"), and null passes through
            // unchanged.
            if (url != null && url.EndsWith("/"))
            {
                url = url.Substring(0, url.Length - 1);
            }

            return url;
        }
    }
}
