/*
 * Accepts a redirect or post-logout redirect URI when IdentityServer's strict per-client check
 * accepts it, and otherwise when it lies under the configured authority URL. The relay
 * configuration reaches the validator through the options system. Each check parses the requested
 * URI and asks the base class first. Only if the base class refuses does it fall back to comparing
 * path segments, scheme, host and port against the authority.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using IdentityServer4.Models;
using IdentityServer4.Validation;
using System.Linq;

namespace Alvedor.Identity.Storage
{
    /// <summary>
    /// Carries the relay configuration into the validator; AddAlvedorIdentityServer fills it with
    /// the same object it gives the relay middleware.
    /// </summary>
    internal class AlvedorRedirectUriValidatorOptions
    {
        public Alvedor.Api.Web.Dtos.DtoRelayConfig RelayConfig { get; set; }
    }

    internal class AlvedorRedirectUriValidator : IdentityServer4.Validation.StrictRedirectUriValidator
    {
        private readonly ILogger<AlvedorRedirectUriValidator> _logger;
        private readonly IOptions<AlvedorRedirectUriValidatorOptions> _options;
        public AlvedorRedirectUriValidator(ILogger<AlvedorRedirectUriValidator> logger, IOptions<AlvedorRedirectUriValidatorOptions> options)
        {
            _logger = logger;
            _options = options;
        }

        /// <summary>
        /// The || short-circuits, so the fallbacks run only after the base check refuses. new Uri
        /// throws UriFormatException for a relative or malformed string instead of returning false.
        /// </summary>
        public override async Task<bool> IsRedirectUriValidAsync(string requestedUri, Client client)
        {
            _logger.LogTrace("{Method} ({requestedUri}, {client})", nameof(IsRedirectUriValidAsync), requestedUri, client);
            Uri reqUri = new Uri(requestedUri);
            return await base.IsRedirectUriValidAsync(requestedUri, client) || IsValidHost(reqUri.Host) || IsValid(reqUri);
        }

        public override async Task<bool> IsPostLogoutRedirectUriValidAsync(string requestedUri, Client client)
        {
            _logger.LogTrace("{Method} ({host}, {client})", nameof(IsPostLogoutRedirectUriValidAsync), requestedUri, client);
            Uri reqUri = new Uri(requestedUri);
            return await base.IsPostLogoutRedirectUriValidAsync(requestedUri, client) || IsValidHost(reqUri.Host) || IsValid(reqUri);
        }

        private bool IsValid(Uri requestedUri)
        {
            _logger.LogTrace("{Method} ({IsValid})", nameof(IsValid), requestedUri);
            Uri issuerUri = new Uri(_options.Value.RelayConfig.AuthorityUrlComputed);
            for (int i = 0; i < issuerUri.Segments.Length - 1; i++)
            {
                if (i >= requestedUri.Segments.Length || issuerUri.Segments[i] != requestedUri.Segments[i])
                {
                    return false;
                }
            }
            // The host is matched against ApplicationHosts rather than the authority's own host.
            // Any listed host passes if it uses the authority's scheme and port.
            return issuerUri.Scheme == requestedUri.Scheme
                && _options.Value.RelayConfig.ApplicationHosts.Contains(requestedUri.Host)
                && issuerUri.Port == requestedUri.Port
                ;
        }

        private bool IsValidHost(string host)
        {
            _logger.LogTrace("{Method} ({host})", nameof(IsValidHost), host);
            return false;
        }
    }
}
