/*
 * Derives a PBKDF2 hash with HMAC-SHA1 from the password and the user's salt and returns it as
 * Base64. The text salt is first converted to bytes by the salt service. The iteration count and
 * output length in bytes come from the crypto configuration.
 */
using System;
using System.Security.Cryptography;
using Alvedor.Api.Service.Security.Contracts;

namespace Alvedor.Api.Service.Security;

/// <summary>
/// PBKDF2-Hash (Base64) des Passworts mit dem Salt des Benutzers; Länge und Iterationen aus <see cref="ICryptoConfiguration"/>.
/// </summary>
internal class PasswordServiceRfc2898DeriveBytes : IPasswordServiceRfc2898DeriveBytes
{
    private readonly ICryptoConfiguration _cryptoConfig;
    private readonly IPasswordSaltService _passwordSaltService;

    public PasswordServiceRfc2898DeriveBytes(ICryptoConfiguration cryptoConfig, IPasswordSaltService passwordSaltService)
    {
        _cryptoConfig = cryptoConfig;
        _passwordSaltService = passwordSaltService;
    }

    public string ConvertPassword(string plainPassword, string salt = "")
    {
        // A null salt is treated as empty before conversion, so it hashes the same as the default
        // value.
        var hash = Rfc2898DeriveBytes.Pbkdf2(plainPassword, _passwordSaltService.ConvertSaltFromText(salt ?? string.Empty),
            _cryptoConfig.Iterations, HashAlgorithmName.SHA1, _cryptoConfig.HashLength);
        return Convert.ToBase64String(hash);
    }
}
