/*
 * Implements IHttpConnect over IHttpClientFactory, creating and disposing a fresh HttpClient per
 * call, so headers set on one request never carry over to the next. Token requests, file download
 * and the form post to the token endpoint use the named client, which carries the configured proxy
 * and credentials and has redirects disabled. GetStringAsync and the JSON GET, POST and DELETE
 * helpers use the unnamed default client. Failed token requests and non-success responses become
 * exceptions carrying the server's text. GetStringAsync and GetFileAsync are the exceptions: there
 * HttpClient throws HttpRequestException. Where calls are logged, secrets and bearer tokens are
 * replaced by a placeholder.
 */
using System.Net.Http.Headers;
using System.Text;
using IdentityModel.Client;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Alvedor.Api.Web.Contracts;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Alvedor.Api.Web.Services;

internal class HttpConnect : IHttpConnect
{
    private readonly ILogger<HttpConnect> _logger;

    private readonly IHttpClientFactory _httpClientFactory;

    /// <summary>
    /// Sent as X-ALVEDOR-VERSION only by the two GetStringAsync overloads.
    /// </summary>
    private const string AlvedorVersion = "99";
    private const string AlvedorVersionHeaderName = "X-ALVEDOR-VERSION";
    private const int Buffersize = 4096;
    private const string AuthorizationAttribute = "Authorization";
    /// <summary>
    /// Lower-case scheme used by GetAsync, PostAsync, PostAndReceiveAsync and DeleteAsync; a token
    /// "abc" becomes "bearer abc". The GetStringAsync overloads write "Bearer" instead.
    /// </summary>
    private const string AuthorizationValue = "bearer {0}";
    /// <summary>
    /// Used only by GetAsync's trace; the other methods log TextConstants.SensitiveContentBlocked.
    /// </summary>
    private const string SensitiveContentBlocked = "***sensitive content blocked***";

    public HttpConnect(ILogger<HttpConnect> logger, IHttpClientFactory httpClientFactory)
    {
        _logger = logger;

        _httpClientFactory = httpClientFactory;
    }

    /// <summary>
    /// Returns the body as text; HttpClient.GetStringAsync throws HttpRequestException on a
    /// non-success status.
    /// </summary>
    public async Task<string> GetStringAsync(string url, TokenResponse token = null)
    {
        // Unnamed client, so the proxy, credentials and no-redirect handler registered for
        // HttpClientName do not apply here.
        using var client = _httpClientFactory.CreateClient();
        client.DefaultRequestHeaders.Add(AlvedorVersionHeaderName, AlvedorVersion);

        // A null token sends the request without an Authorization header.
        if (token != null)
        {
            client.DefaultRequestHeaders.Add(AuthorizationAttribute, $"Bearer {token.AccessToken}");
        }

        return await client.GetStringAsync(url);
    }

    /// <summary>
    /// Same as the TokenResponse overload, but a null or empty string skips the Authorization
    /// header.
    /// </summary>
    public async Task<string> GetStringAsync(string url, string token)
    {
        using var client = _httpClientFactory.CreateClient();
        client.DefaultRequestHeaders.Add(AlvedorVersionHeaderName, AlvedorVersion);

        if (!string.IsNullOrEmpty(token))
        {
            client.DefaultRequestHeaders.Add(AuthorizationAttribute, $"Bearer {token}");
        }

        return await client.GetStringAsync(url);
    }

    public async Task GetFileAsync(string url, string sourceDirectory, string sourceFilename, string targetFilename)
    {
        _logger.LogTrace("{Method} ({url}, {sourceDirectory}, {sourceFilename}, {targetFilename})",
            nameof(GetFileAsync),
            url,
            sourceDirectory,
            sourceFilename,
            targetFilename);

        var fullUrl = url + sourceDirectory + "/" + sourceFilename;
        using var httpClient = _httpClientFactory.CreateClient(IHttpConnect.HttpClientName);
        // Disables the default 100-second timeout so long downloads are not cancelled midway.
        httpClient.Timeout = Timeout.InfiniteTimeSpan;

        using var request = new HttpRequestMessage(HttpMethod.Get, fullUrl);
        // SendAsync without a completion option reads the whole body before returning.
        using var response = await httpClient.SendAsync(request);
        // Throws before the target file is opened, so a failed request leaves any existing file
        // untouched.
        response.EnsureSuccessStatusCode();
        await using var responseStream = await response.Content.ReadAsStreamAsync();

        // FileMode.Create truncates an existing file, FileShare.None blocks other access until the
        // copy finishes, and the final true enables asynchronous I/O.
        await using var fileStream = new FileStream(targetFilename, FileMode.Create, FileAccess.Write, FileShare.None, Buffersize, true);
        await responseStream.CopyToAsync(fileStream);
    }

    /// <summary>
    /// Client-credentials grant through IdentityModel against the token endpoint in address; an
    /// error response becomes AlvedorServerConfigurationException carrying the server's error
    /// description.
    /// </summary>
    public async Task<TokenResponse> RequestClientCredentialsTokenAsync(string scope, string clientId, string clientSecret,
        string address)
    {
        _logger.LogTrace("{Method} ({scope}, {clientId}, {clientSecret}, {address})",
            nameof(RequestClientCredentialsTokenAsync),
            scope,
            clientId,
            TextConstants.SensitiveContentBlocked,
            address);

        var tokenRequest = new ClientCredentialsTokenRequest
        {
            Scope = scope,
            ClientId = clientId,
            ClientSecret = clientSecret,
            Address = address
        };

        using var httpClient = _httpClientFactory.CreateClient(IHttpConnect.HttpClientName);
        var result = await httpClient.RequestClientCredentialsTokenAsync(tokenRequest);
        if (result.IsError)
        {
            throw new AlvedorServerConfigurationException($@"Token could not be requested: {result.ErrorDescription}.");
        }

        return result;
    }

    /// <summary>
    /// Password grant without a client secret; errors throw the same way as
    /// RequestClientCredentialsTokenAsync.
    /// </summary>
    public async Task<TokenResponse> RequestResourceOwnerPasswordTokenAsync(string scope, string clientId, string username, string password,
        string address)
    {
        _logger.LogTrace("{Method} ({scope}, {clientId}, {username}, {password})",
            nameof(RequestResourceOwnerPasswordTokenAsync),
            scope,
            clientId,
            username,
            TextConstants.SensitiveContentBlocked);

        var passwordTokenRequest = new PasswordTokenRequest
        {
            Scope = scope,
            ClientId = clientId,
            UserName = username,
            Password = password,
            GrantType = "password",
            Address = address
        };

        using var httpClient = _httpClientFactory.CreateClient(IHttpConnect.HttpClientName);
        var result = await httpClient.RequestPasswordTokenAsync(passwordTokenRequest);
        if (result.IsError)
        {
            throw new AlvedorServerConfigurationException($@"Token could not be requested: {result.ErrorDescription}.");
        }

        return result;
    }

    /// <summary>
    /// Same password grant, with the client secret added to the request.
    /// </summary>
    public async Task<TokenResponse> RequestResourceOwnerPasswordTokenAsync(string scope, string clientId, string clientSecret, string username,
        string password, string address)
    {
        _logger.LogTrace("{Method} ({scope}, {clientId}, {clientSecret}, {username}, {password})",
            nameof(RequestResourceOwnerPasswordTokenAsync),
            scope,
            clientId,
            TextConstants.SensitiveContentBlocked,
            username,
            TextConstants.SensitiveContentBlocked);

        var passwordTokenRequest = new PasswordTokenRequest
        {
            Scope = scope,
            ClientId = clientId,
            ClientSecret = clientSecret,
            UserName = username,
            Password = password,
            GrantType = "password",
            Address = address
        };

        using var httpClient = _httpClientFactory.CreateClient(IHttpConnect.HttpClientName);
        var result = await httpClient.RequestPasswordTokenAsync(passwordTokenRequest);

        if (result.IsError)
        {
            throw new AlvedorServerConfigurationException($@"Token could not be requested: {result.ErrorDescription}.");
        }

        return result;
    }

    /// <summary>
    /// Deserializes a successful JSON body into T with Newtonsoft defaults; a literal null body
    /// yields default(T).
    /// </summary>
    public async Task<T> GetAsync<T>(string url, string bearerToken)
    {
        _logger.LogTrace("{Method} ({url}, {bearerToken})",
            nameof(GetAsync),
            url,
            SensitiveContentBlocked);

        using var httpClient = _httpClientFactory.CreateClient();
        httpClient.DefaultRequestHeaders.Add(AuthorizationAttribute, string.Format(AuthorizationValue, bearerToken));
        httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
        var response = await httpClient.GetAsync(url);

        // Reading the body before the status check lets it serve as the exception message.
        var responseContent = await response.Content.ReadAsStringAsync();

        if (response.IsSuccessStatusCode)
        {
            return JsonConvert.DeserializeObject<T>(responseContent);
        }

        // The content is already buffered, so reading it again returns the same text; this path
        // throws InvalidOperationException rather than the configuration exception the other
        // helpers use.
        throw new InvalidOperationException(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Posts content unchanged as form data, so it must already be URL-encoded, and returns the
    /// access_token property of the JSON reply, or null when that property is absent.
    /// </summary>
    public async Task<string> GetAccessTokenFromOldIdSrvAsync(string url, string content)
    {
        _logger.LogTrace("{Method} ({url}, {content})",
            nameof(GetAccessTokenFromOldIdSrvAsync),
            url,
            TextConstants.SensitiveContentBlocked);

        // Named client, so this post goes through the configured proxy and credentials.
        using var httpClient = _httpClientFactory.CreateClient(IHttpConnect.HttpClientName);
        var httpContent = new StringContent(content, Encoding.UTF8, "application/x-www-form-urlencoded");
        var response = await httpClient.PostAsync(url, httpContent);

        if (!response.IsSuccessStatusCode)
        {
            throw new AlvedorServerConfigurationException(await response.Content.ReadAsStringAsync());
        }

        // DeserializeObject without a type yields a JSON token, or null for a literal null body,
        // which throws here; a reply that is not a JSON object makes JObject.Parse throw.
        var result = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync()) ?? throw new AlvedorInvalidOperationException($@"{nameof(GetAccessTokenFromOldIdSrvAsync)}: Fehler beim Deserialisieren des AccessTokens.");
        return JObject.Parse(result.ToString())
            .Value<string>("access_token");
    }

    public async Task PostAsync<T>(string url, string bearerToken, T body)
    {
        _logger.LogTrace("{Method} ({url}, {bearerToken}, {body})",
            nameof(PostAsync),
            url,
            TextConstants.SensitiveContentBlocked,
            body);

        using var httpClient = _httpClientFactory.CreateClient();
        httpClient.DefaultRequestHeaders.Add(AuthorizationAttribute, string.Format(AuthorizationValue, bearerToken));
        // The body is serialized with Newtonsoft defaults and sent as UTF-8 application/json.
        var httpContent = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        var response = await httpClient.PostAsync(url, httpContent);

        // A success body is ignored; a failure raises AlvedorServerConfigurationException carrying
        // the response text.
        if (!response.IsSuccessStatusCode)
        {
            throw new AlvedorServerConfigurationException(await response.Content.ReadAsStringAsync());
        }
    }

    public async Task<TResult> PostAndReceiveAsync<TBody, TResult>(string url, string bearerToken, TBody body)
    {
        _logger.LogTrace("{Method}<{TBody}, {TResult}> ({url}, {bearerToken}, {body})",
            nameof(PostAndReceiveAsync),
            typeof(TBody), typeof(TResult),
            url,
            TextConstants.SensitiveContentBlocked,
            body);

        using var httpClient = _httpClientFactory.CreateClient();
        httpClient.DefaultRequestHeaders.Add(AuthorizationAttribute, string.Format(AuthorizationValue, bearerToken));
        var httpContent = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        var response = await httpClient.PostAsync(url, httpContent);

        // The body is read once and used either as the result or as the exception message.
        var result = await response.Content.ReadAsStringAsync();
        if (response.IsSuccessStatusCode)
        {
            return JsonConvert.DeserializeObject<TResult>(result);
        }

        throw new AlvedorServerConfigurationException(result);
    }

    public async Task DeleteAsync(string url, string bearerToken)
    {
        _logger.LogTrace("{Method} ({url}, {bearerToken})",
            nameof(DeleteAsync),
            url,
            TextConstants.SensitiveContentBlocked);

        using var httpClient = _httpClientFactory.CreateClient();
        httpClient.DefaultRequestHeaders.Add(AuthorizationAttribute, string.Format(AuthorizationValue, bearerToken));
        var response = await httpClient.DeleteAsync(url);

        // A non-success status throws with the response body as the message.
        if (!response.IsSuccessStatusCode)
        {
            throw new AlvedorServerConfigurationException(await response.Content.ReadAsStringAsync());
        }
    }
}
