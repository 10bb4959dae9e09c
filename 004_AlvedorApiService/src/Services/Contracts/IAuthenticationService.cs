using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IAuthenticationService
    {
        /// <summary>
        /// Authenticates the user using the provided credentials.
        /// </summary>
        /// <param name="user">The user login</param>
        /// <param name="password">The password</param>
        /// <param name="passwordAlreadyHashed">If true then password is already hashed.</param>
        /// <returns>The configured ClientId</returns>
        /// <exception cref="NotAuthentiatedException">If provided credentials do not match.</exception>
        /// <exception cref="ClientWithClientIdNotFoundException">If no client for the ClientId has been configured</exception>
        Task<DtoLoginInformation> AuthenticateUserAsync(string clientId, string user, string password, bool passwordAlreadyHashed = false);
    }
}
