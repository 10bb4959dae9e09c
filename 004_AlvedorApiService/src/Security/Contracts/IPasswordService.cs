/*
 * Converts a plain password to a string, optionally with a salt.
 */
namespace Alvedor.Api.Service.Security.Contracts
{
    public interface IPasswordService
    {
        string ConvertPassword(string plainPassword, string salt = "");
    }
}
