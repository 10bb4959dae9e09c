using Alvedor.Api.Service.Security.Contracts;

namespace Alvedor.Api.Service.Services.Contracts
{
    /// <summary>
    /// Reset flow: SendLostPasswordMailAsync, then ValidateResetPasswordTokenAsync, then
    /// ResetPasswordAsync with the same token.
    /// </summary>
    public interface IAccountService
    {
        /// <summary>
        /// passwordAlreadyHashed defaults to false. Pass true only when password already holds a
        /// hash.
        /// </summary>
        Task<IIdentityUser> ValidateCredentialsAsync(string clientId, string userName, string password, bool passwordAlreadyHashed = false);
        Task RemovePersistedClaimsAsync(string subjectIdString);

        /// <summary>
        /// Mail with reset Link for password if user exists 
        /// </summary>
        /// <param name="username">User that request this </param>
        /// <returns>value indicates if user was found </returns>
        Task<bool> SendLostPasswordMailAsync(string username);

        /// <summary>
        /// Validate password reset token
        /// </summary>
        Task<bool> ValidateResetPasswordTokenAsync(string token);

        /// <summary>
        /// Validate new password with configuret password roles
        /// </summary>
        Task<IEnumerable<string>> CheckPasswordRulesAsync(string password);

        /// <summary>
        ///  Reset password for current user
        /// </summary>
        Task ResetPasswordAsync(string password, string token);
    }
}
