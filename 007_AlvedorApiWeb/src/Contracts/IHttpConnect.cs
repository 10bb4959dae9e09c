/*
 * Contract for outgoing HTTP work: string and JSON GETs, file download, token requests, JSON POST
 * and DELETE, plus the client name and update-source constants callers combine into URLs.
 */
using System.Threading.Tasks;
using IdentityModel.Client;

namespace Alvedor.Api.Web.Contracts;

public interface IHttpConnect
{
    /// <summary>
    /// Name under which the proxy- and credential-configured client is registered; passing it to
    /// CreateClient is what selects that handler.
    /// </summary>
    const string HttpClientName = "HttpClient";
    const string OnlineUpdateUrl = "https://onlineupdate.vendor.example/";
    const string BackendUpdaterSourceDirectory = "ApplikationUpdates/BackendApi";

    Task<string> GetStringAsync(string url, TokenResponse token = null);
    Task<string> GetStringAsync(string url, string token);

    /// <summary>
    /// url is joined directly with sourceDirectory, so it must end with a slash, as OnlineUpdateUrl
    /// does.
    /// </summary>
    Task GetFileAsync(string url, string sourceDirectory, string sourceFilename, string targetFilename);
    
    Task<TokenResponse> RequestClientCredentialsTokenAsync(string scope, string clientId, string clientSecret, string address);

    Task<TokenResponse> RequestResourceOwnerPasswordTokenAsync(string scope, string clientId, string username, string password, string address);

    Task<TokenResponse> RequestResourceOwnerPasswordTokenAsync(string scope, string clientId, string clientSecret, string username, string password, string address);

    Task PostAsync<T>(string url, string bearerToken, T body);

    Task<TResult> PostAndReceiveAsync<TBody, TResult>(string url, string bearerToken, TBody body);

    Task<T> GetAsync<T>(string url, string bearerToken);

    Task DeleteAsync(string url, string bearerToken);

    Task<string> GetAccessTokenFromOldIdSrvAsync(string url, string content);
}
