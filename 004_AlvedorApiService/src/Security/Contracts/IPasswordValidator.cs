/*
 * Contract that compares an entered, already encrypted password with a stored password string.
 */
namespace Alvedor.Api.Service.Security.Contracts
{
    internal interface IPasswordValidator
    {
        bool IsValidPassword(string enteredAndCryptedPassword, string storedPassword);
    }
}
