/*
 * Sends the password reset mail for a login to a recipient with a token, returning a bool.
 */
namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IMailService
    {
        Task<bool> SendSystemResetPasswordMailAsync(string anmeldekuerzel, string recipient, string token);
    }
}
