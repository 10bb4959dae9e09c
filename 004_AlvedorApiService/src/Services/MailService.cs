/*
 * Sends a password-reset mail by posting an argument DTO to a remote mail endpoint, authenticated
 * with a token the Keycloak connector issues for the mailapi scope. Both the endpoint URL and the
 * reset link come from configuration, with built-in defaults where a key is absent, and building
 * the link may require an extra HTTP lookup of a relay address. Any exception along the way is
 * logged and turned into a false result, so callers only ever see success or failure.
 */
using System;
using System.Threading.Tasks;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Web.Contracts;
using static Alvedor.Api.Shared.TextConstants;

namespace Alvedor.Api.Service.Services
{
    /// <inheritdoc />
    internal class MailService : IMailService
    {
        /// <inheritdoc />
        public MailService(
            ILogger<MailService> logger, 
            IConfiguration configuration,
            IHttpConnect httpConnect,
            IKeycloakConnector keycloakConnector)
        {
            _logger = logger;
            _configuration = configuration;
            _httpConnect = httpConnect;
            _keycloakConnector = keycloakConnector;
        }

        #region Constants
        /// <summary>
        /// This is a format string whose {0} is filled with the mail target id in BuildSendMailUrl.
        /// It is used only when CentralTargets:MailUrlTemplate is not configured.
        /// </summary>
        private const string SendMailUrlTemplate = "https://identity.example/relay/{0}/api/mail/SendMail";
        private const string Scopes = "mailapi";
        #endregion

        #region Fields
        private readonly ILogger<MailService> _logger;
        private readonly IConfiguration _configuration;
        private readonly IHttpConnect _httpConnect;
        private readonly IKeycloakConnector _keycloakConnector;
        #endregion

        /// <inheritdoc />
        public async Task<bool> SendSystemResetPasswordMailAsync(string anmeldekuerzel, string recipient, string token)
        {
            _logger.LogTrace("{Method} ({recipient})", nameof(SendSystemResetPasswordMailAsync), recipient);

            try {
                // The URL, the token and the link are all obtained before anything is posted. If
                // any of these steps throws, including the relay lookup inside BuildMailLinkAsync,
                // control lands in the catch and no mail is sent.
                var sendMailUrl = BuildSendMailUrl();
                var apiToken = await _keycloakConnector.GetHardwareparameterTokenAsync(Scopes);
                var resetPasswordMailArgs = new DtoResetPasswordMailArgs()
                {
                    Anmeldekuerzel = anmeldekuerzel,
                    Recipient = recipient,
                    Link = await BuildMailLinkAsync(token),
                };
                await _httpConnect.PostAsync(sendMailUrl, apiToken, resetPasswordMailArgs);
                // True only means PostAsync completed without throwing; the endpoint's reply is
                // not inspected here.
                return true;
            }
            catch (Exception ex) 
            {
                _logger.LogError(ex, "Fehler beim Versenden der Email: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds the send mail url from the configured mail target.
        /// </summary>
        /// <returns></returns>
        private string BuildSendMailUrl()
        {
            _logger.LogTrace("{Method} ()", nameof(BuildSendMailUrl));

            // For example, with no CentralTargets settings at all, linkId becomes
            // "alvedor-mailsrv" and replaces {0} in the default template.
            var linkId = _configuration.GetValue<string>("CentralTargets:AlvedorMail", "alvedor-mailsrv");
            return string.Format(_configuration.GetValue("CentralTargets:MailUrlTemplate", SendMailUrlTemplate), linkId);
        }

        /// <summary>
        /// The base link is determined by the configuration of each system.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task<string> BuildMailLinkAsync(string token)
        {
            // The token itself never reaches the trace log; the SensitiveContentBlocked constant
            // is logged in its place.
            _logger.LogTrace("{Method} ({token})", nameof(BuildMailLinkAsync), SensitiveContentBlocked);

            var baseUri = _configuration.GetValue<string>("Identity:BaseUri");
            var linkId = _configuration.GetValue<string>("Identity:LinkId"); 
            var targetName = _configuration.GetValue<string>("Identity:TargetName"); 
                
            string mailLinkBase;
            // Without Identity:LinkId, the configured BaseUri is the link base as it stands.
            // Otherwise the base is resolved at runtime through the relay query.
            if (string.IsNullOrEmpty(linkId))
                mailLinkBase = baseUri;                
            else
            {
                // The lookup URL is the configured or default query prefix with linkId appended.
                // The returned string is followed by /relay/ and then by linkId and targetName,
                // both lower-cased.
                var appRelay = await _httpConnect.GetStringAsync(_configuration.GetValue("CentralTargets:AppUrlQuery", "https://loadbalancer.example/Relay/GetAppUrl?linkId=") + linkId, (string)null);
                mailLinkBase = $"{appRelay}/relay/{linkId.ToLower()}/{targetName.ToLower()}";
            }                

            // The token is appended unchanged as the value of the token query parameter of the
            // reset page path.
            var mailLink = mailLinkBase + "/Account/ResetPassword?token=" + token;
            
            return mailLink;
        }
    }
}
