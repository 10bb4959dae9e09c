/*
 * Wraps IHttpClientFactory for the program's outgoing HTTP calls: fetching text with a version
 * header and optional bearer token, streaming a file to disk, getting OAuth client-credentials
 * tokens, fetching an access token by form post, and posting JSON with a bearer token. Each method
 * creates and disposes its own client, so headers set on one call never carry over to another.
 * GetFile, the token methods and GetAccessTokenFromOldIdSrv use the named client, whose handler
 * ServiceCollectionExtensions configures with proxy and credentials. GetString and PostAsync use
 * the default client. A TokenResponse from RequestClientCredentialsTokenAsync can be passed
 * straight to GetString.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Alvedor.Api.Web
{
    // ReSharper disable once UnusedType.Global
    internal class HttpConnect : IHttpConnect
    {
        private readonly ILogger<HttpConnect> _logger;
        private readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Sent as a header value on every GetString request.
        /// </summary>
        private const string AlvedorVersion = "99";
        private const string AlvedorVersionHeaderName = "X-ALVEDOR-VERSION";
        /// <summary>
        /// Write buffer size for the download file stream, which is opened in asynchronous mode.
        /// </summary>
        private const int Buffersize = 4096;
        public const string AuthorizationAttribute = "Authorization";
        /// <summary>
        /// Format template used by PostAsync, where {0} is replaced by the raw bearer token.
        /// </summary>
        public const string AuthorizationValue = "bearer {0}";

        public HttpConnect(ILogger<HttpConnect> logger, IHttpClientFactory httpClientFactory)
        {
            _logger = logger;
            _httpClientFactory = httpClientFactory;
        }

        public async Task<string> GetString(string url, TokenResponse token = null)
        {
            // Unnamed client, so none of the proxy or credential settings of the named client
            // apply here.
            using var client = _httpClientFactory.CreateClient();

            client.DefaultRequestHeaders.Add(AlvedorVersionHeaderName, AlvedorVersion);
            if (token != null)
            {
                client.DefaultRequestHeaders.Add(AuthorizationAttribute, "Bearer " + token.AccessToken);
            }
            // GetStringAsync throws HttpRequestException on any non-success status instead of
            // returning the body.
            return await client.GetStringAsync(url).ConfigureAwait(false);
        }

        public async Task GetFile(string url, string sourceDirectory, string sourceFilename, string targetFilename)
        {
            _logger.LogTrace("{Class}.{Method} ({url}, {targetFilename}, {sourceFilename}, {sourceDirectory})", nameof(HttpConnect), nameof(GetFile), url, targetFilename, sourceFilename, sourceDirectory);
            // Joined by plain concatenation, so url must already end with a slash: "base/" +
            // "_BackendUpdater" + "/" + "a.exe" gives "base/_BackendUpdater/a.exe".
            var sourceUrl = url + sourceDirectory + "/" + sourceFilename;
            using var httpClient = _httpClientFactory.CreateClient(IHttpConnect.HttpClientName);
            // Turns off the default 100-second limit, so a long download is not cancelled partway
            // through.
            httpClient.Timeout = Timeout.InfiniteTimeSpan;
            using var request = new HttpRequestMessage(HttpMethod.Get, sourceUrl);
            using var response = await httpClient.SendAsync(request).ConfigureAwait(false);
            // Throws before the target file is opened, so a failed request leaves any existing
            // file untouched.
            response.EnsureSuccessStatusCode();
            await using var responseStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            // FileMode.Create truncates an existing file, and FileShare.None keeps others from
            // opening it until the copy ends.
            await using var fs = new FileStream(targetFilename, FileMode.Create, FileAccess.Write, FileShare.None, Buffersize, true);
            await responseStream.CopyToAsync(fs).ConfigureAwait(false);
        }

        public async Task<TokenResponse> RequestClientCredentialsTokenAsync(string scope, string clientId, string clientSecret, string address)
        {
            // Only the literal word "clientSecret" is logged, never the secret's value.
            _logger.LogTrace("HttpConnect.RequestClientCredentialsTokenAsync (" + scope + ", " + clientId + ", " + "clientSecret" + ", " + address + ")");
            var tokenRequest = new ClientCredentialsTokenRequest { Scope = scope, ClientId = clientId, ClientSecret = clientSecret, Address = address };
            using var httpClient = _httpClientFactory.CreateClient(IHttpConnect.HttpClientName);
            // The IdentityModel extension reports protocol failures through IsError on the
            // response rather than by throwing.
            var tokenResponse = await httpClient.RequestClientCredentialsTokenAsync(tokenRequest).ConfigureAwait(false);
            if (tokenResponse.IsError)
            {
                throw new System.InvalidOperationException("Token could not be requested: " + tokenResponse.ErrorDescription + ".");
            }
            return tokenResponse;
        }
        
        public async Task<string> GetAccessTokenFromOldIdSrv(string url, string content)
        {
            using var httpClient = _httpClientFactory.CreateClient(IHttpConnect.HttpClientName);
            // The caller must supply an already form-encoded body, which is sent unchanged.
            var c = new StringContent(content, Encoding.UTF8, "application/x-www-form-urlencoded");
            var response = await httpClient.PostAsync(url, c).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                // On failure the response body becomes the exception message.
                throw new System.InvalidOperationException(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
            // The body is deserialized, turned back into text and parsed as a JObject, so a
            // non-object body throws, and a missing access_token yields null.
            var jObject = JObject.Parse(JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync().ConfigureAwait(false)).ToString());
            return jObject.Value<string>("access_token");
        }

        public async Task PostAsync<T>(string url, string bearerToken, T body)
        {
            _logger.LogTrace("{Method} ({url})", nameof(PostAsync), url);
            using var httpClient = _httpClientFactory.CreateClient();
            httpClient.DefaultRequestHeaders.Add(AuthorizationAttribute, string.Format(AuthorizationValue, bearerToken));
            var c = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync(url, c).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                // On success nothing is read, and any response body is discarded.
                throw new System.InvalidOperationException(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }
    }
}
