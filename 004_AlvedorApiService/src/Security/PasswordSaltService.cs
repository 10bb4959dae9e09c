/*
 * Creates and decodes password salts. CreateSalt fills a buffer of the configured SaltLength with
 * cryptographically random bytes and returns it as Base64 text, and ConvertSaltFromText turns such
 * text back into the bytes.
 */
using System;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Shared;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Security
{
  internal class PasswordSaltService : IPasswordSaltService
  {
    private readonly ILogger<PasswordSaltService> _logger;
    private readonly ICryptoConfiguration _cryptoConfig;

    public PasswordSaltService(ILogger<PasswordSaltService> logger, ICryptoConfiguration cryptoConfig)
    {
      _logger = logger;
      _cryptoConfig = cryptoConfig;
    }

    public byte[] ConvertSaltFromText(string serializedSalt)
    {
      // The salt text is replaced by a placeholder in the log.
      _logger.LogTrace("{Method} ({serializedSalt})", nameof(ConvertSaltFromText), TextConstants.SensitiveContentBlocked);
      // Throws FormatException when the text is not valid Base64.
      return Convert.FromBase64String(serializedSalt);
    }

    public string CreateSalt()
    {
      _logger.LogTrace("{Method} ()", nameof(CreateSalt));

      var salt = new byte[_cryptoConfig.SaltLength];

      // create random salt
      using var cryptoServiceProvider = new System.Security.Cryptography.RNGCryptoServiceProvider();

      cryptoServiceProvider.GetBytes(salt);

      return Convert.ToBase64String(salt);
    }
  }
}
