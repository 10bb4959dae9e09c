/*
 * Hashes the UTF-8 bytes of the password with the salt appended directly after it, using SHA-1,
 * and returns Base64. A null salt hashes like an empty one.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Alvedor.Api.Service.Security.Contracts;

namespace Alvedor.Api.Service.Security;

/// <summary>
/// SHA1-Hash (Base64) des Passworts mit angehängtem Salt.
/// </summary>
internal class PasswordServiceSha1Managed : IPasswordServiceSha1Managed
{
    public string ConvertPassword(string plainPassword, string salt = "")
    {
        return Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(plainPassword + salt)));
    }
}
