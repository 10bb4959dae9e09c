/*
 * Declares the HTTP operations that HttpConnect implements, together with shared constants: the
 * registered client name, and the base address and directory that callers pass to GetFile.
 */
using System.Threading.Tasks;
using IdentityModel.Client;

namespace Alvedor.Api.Web
{
    public interface IHttpConnect
    {
        /// <summary>
        /// Must match both the AddHttpClient registration and every CreateClient call in
        /// HttpConnect, or the configured handler will not be used.
        /// </summary>
        public const string HttpClientName = "HttpClient";
        public const string OnlineUpdateUrl = "https://updates.example/";
        public const string BackendUpdaterSourceDirectory = "_BackendUpdater";

        Task<string> GetString(string url, TokenResponse token = null);
        Task GetFile(string url, string sourceDirectory, string sourceFilename, string targetFilename);
        Task<TokenResponse> RequestClientCredentialsTokenAsync(string scope, string clientId, string clientSecret, string address);
        Task PostAsync<T>(string url, string bearerToken, T body);
        Task<string> GetAccessTokenFromOldIdSrv(string url, string content);
    }
}
