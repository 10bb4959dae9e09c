using System.Security.Cryptography;
using System.Text;
using Alvedor.Api.Service.Security.Contracts;

namespace Alvedor.Api.Service.Security;

/// <summary>
/// Vergleicht das verschlüsselte eingegebene Passwort mit dem gespeicherten; ohne gespeichertes Passwort ist keines gültig.
/// </summary>
internal class PasswordValidator : IPasswordValidator
{
    public bool IsValidPassword(string enteredAndCryptedPassword, string storedPassword)
    {
        if (string.IsNullOrEmpty(storedPassword) || enteredAndCryptedPassword is null)
        {
            return false;
        }

        // Run time does not depend on where equal-length inputs first differ. Inputs whose UTF-8
        // lengths differ return false.
        return CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(enteredAndCryptedPassword), Encoding.UTF8.GetBytes(storedPassword));
    }
}
