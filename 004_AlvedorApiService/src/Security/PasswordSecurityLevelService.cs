/*
 * Rates plaintext passwords and reports whether strong passwords are required. CheckSecurityLevel
 * scores a password by character classes, repeated characters and extra length, then maps the
 * score to a level. The warning properties supply fixed German messages.
 * GetStrongPasswordIsRequiredAsync reads a flag from LogGrunddaten in a scoped database context
 * and keeps it in the memory cache under a fixed key with a 30-minute refresh interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Service.Enums.Security;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Security
{
  internal class PasswordSecurityLevelService : IPasswordSecurityLevelService
  {
    private const string MemoryCacheKey = "PasswordSecurityLevelService";

    /// <summary>
    /// Regex character class of accepted special characters; a single occurrence anywhere adds a
    /// point.
    /// </summary>
    private const string SpecialChars = "[●!\"#$%&'()*+,\\-./:;<=>?@[\\]^_`´°{|}~@€]";
    private const string Upper = "[A-Z]";
    private const string Lower = "[a-z]";
    private const string Number = "[0-9]";
    /// <summary>
    /// Matches any character immediately followed by the same character, such as 'aa' or '11',
    /// which costs a point.
    /// </summary>
    private const string Repeating = "(.)\\1{1,}";
    private const int MinLength = 8;
    private readonly ILogger<PasswordSecurityLevelService> _logger;
    private readonly IMemoryCache _memoryCache;
    private readonly IAlvedorServiceProviderFactory _serviceProviderFactory;

    public PasswordSecurityLevelService(ILogger<PasswordSecurityLevelService> logger, IMemoryCache memoryCache, IAlvedorServiceProviderFactory serviceProviderFactory)
    {
      _logger = logger;
      _memoryCache = memoryCache;
      _serviceProviderFactory = serviceProviderFactory;
    }

    /// <summary>
    /// The password must not be null, because Length is read first. Example: 'abcdefgh' scores 1
    /// (lower case), drops to 0 for being below 3, gets no length bonus and is Weak. A 14-character
    /// all-lowercase password scores 0 plus (14-8)/2 = 3 and is Ok, and 'Abcdefg1' scores 3 and is
    /// Ok.
    /// </summary>
    public PasswordSecurityLevel CheckSecurityLevel(string plainPassword)
    {
      _logger.LogTrace("{Method} ({plainPassword})", nameof(CheckSecurityLevel), TextConstants.SensitiveContentBlocked);

      if (plainPassword.Length < MinLength)
      {
        return PasswordSecurityLevel.TooShort;
      }

      var score = 0;

      if (System.Text.RegularExpressions.Regex.IsMatch(plainPassword, Upper))
      {
        score += 1;
      }

      if (System.Text.RegularExpressions.Regex.IsMatch(plainPassword, Lower))
      {
        score += 1;
      }

      if (System.Text.RegularExpressions.Regex.IsMatch(plainPassword, Number))
      {
        score += 1;
      }

      if (System.Text.RegularExpressions.Regex.IsMatch(plainPassword, SpecialChars))
      {
        score += 1;
      }

      if (System.Text.RegularExpressions.Regex.IsMatch(plainPassword, Repeating))
      {
        score -= 1;
      }

      // Meeting fewer than three checks costs an extra point, so a poor character mix needs more
      // length to recover.
      if (score < 3)
      {
        score -= 1;
      }

      if (plainPassword.Length > MinLength)
      {
        // Integer division already truncates, so each two characters beyond eight add one point: 9
        // characters add 0 and 10 add 1.
        score += (int)Math.Floor((decimal)((plainPassword.Length - MinLength) / 2));
      }

      // A score of exactly 3 is Ok, 4 or more is Strong, and anything lower, including negative
      // scores, is Weak.
      return score switch
      {
        >= 3 and < 4 => PasswordSecurityLevel.Ok,
        >= 4 => PasswordSecurityLevel.Strong,
        _ => PasswordSecurityLevel.Weak
      };
    }

    private const string TooShortWarningText = "Passwort muss eine Mindestlänge von 8 Zeichen besitzen.";

    public string TooShortWarning => TooShortWarningText;

    public IEnumerable<string> TooWeakWarnings => new[]
    {
      TooShortWarningText,
      "Das Passwort muss einen Großbuchstaben enthalten.",
      "Das Passwort muss einen Kleinbuchstaben enthalten.",
      "Das Passwort muss eine Zahl enthalten.",
      "Das Passwort muss ein Sonderzeichen enthalten."
    };

    private static readonly TimeSpan MemoryCacheRefresh = TimeSpan.FromMinutes(30);

    /// <summary>
    /// A missing, empty or unparsable setting counts as required (true). The stored text must parse
    /// as a bool such as 'True' or 'false'.
    /// </summary>
    public async Task<bool> GetStrongPasswordIsRequiredAsync()
    {
      _logger.LogTrace("{Method} ()", nameof(GetStrongPasswordIsRequiredAsync));

      var result = await _memoryCache.CreateAutoRefreshAsync<bool?>(_logger, MemoryCacheKey + nameof(GetStrongPasswordIsRequiredAsync), async () =>
      {
        using (_serviceProviderFactory.ServiceProvider.CreateScopedAlvedorContext(out var context))
        {
          var val = await context.LogGrunddaten.Where(g => g.GrdFeld == "Sicheres Passwort Strong").Select(g => g.GrdInhalt).FirstOrDefaultAsync();

          if (string.IsNullOrEmpty(val) || !bool.TryParse(val, out var flagValue))
          {
            return true;
          }

          return flagValue;
        }
      }, MemoryCacheRefresh);

      // A null cached value becomes false here.
      return result.GetValueOrDefault();
    }
  }
}
