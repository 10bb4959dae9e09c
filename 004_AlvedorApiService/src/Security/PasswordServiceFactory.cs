/*
 * Chooses which password hashing service to use. GetUsedServiceVersionAsync reads a settings flag
 * from LogGrunddaten through a scoped database context and caches the resulting version with a
 * 30-minute refresh interval. CreatePasswordServiceAsync then resolves the matching
 * implementation. The database context comes from the factory's provider, while the password
 * services are resolved from the provider passed to the constructor.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Service.Enums.Security;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Shared.Contracts;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Security
{
  internal class PasswordServiceFactory : IPasswordServiceFactory
  {
    private readonly ILogger<PasswordServiceFactory> _logger;
    private readonly IMemoryCache _memoryCache;
    private readonly IAlvedorServiceProviderFactory _serviceProviderFactory;
    private readonly IServiceProvider _serviceProvider;
    private const string MemoryCacheKey = "PasswordServiceFactory";

    public PasswordServiceFactory(ILogger<PasswordServiceFactory> logger, IMemoryCache memoryCache, IAlvedorServiceProviderFactory serviceProviderFactory,
      IServiceProvider serviceProvider)
    {
      _logger = logger;
      _memoryCache = memoryCache;
      _serviceProviderFactory = serviceProviderFactory;
      _serviceProvider = serviceProvider;
    }

    private static readonly TimeSpan MemoryCacheRefresh = TimeSpan.FromMinutes(30);

    /// <summary>
    /// Returns the cache task directly without awaiting it. A missing, empty or unparsable flag
    /// falls back to Sha1Managed, and only a value that parses to true selects Rfc2898DeriveBytes.
    /// </summary>
    public Task<PasswordServiceVersion> GetUsedServiceVersionAsync()
    {
      _logger.LogTrace("{Method} ()", nameof(GetUsedServiceVersionAsync));

      var result = _memoryCache.CreateAutoRefreshAsync(_logger, MemoryCacheKey + nameof(GetUsedServiceVersionAsync), async () =>
      {
        using (_serviceProviderFactory.ServiceProvider.CreateScopedAlvedorContext(out var context))
        {
          var val = await context.LogGrunddaten.Where(g => g.GrdFeld == "Sicheres Passwort Pflicht").Select(g => g.GrdInhalt).FirstOrDefaultAsync();

          if (string.IsNullOrEmpty(val) || !bool.TryParse(val, out var useNewCrypto))
          {
            return PasswordServiceVersion.Sha1Managed;
          }

          return useNewCrypto ? PasswordServiceVersion.Rfc2898DeriveBytes : PasswordServiceVersion.Sha1Managed;
        }
      }, MemoryCacheRefresh);

      return result!;
    }

    public async Task<IPasswordService> CreatePasswordServiceAsync()
    {
      _logger.LogTrace("{Method} ()", nameof(CreatePasswordServiceAsync));

      var version = await GetUsedServiceVersionAsync();

      // The cast gives the switch arms a common IPasswordService type. Any enum value other than
      // the two handled ones throws a configuration exception naming that value.
      var result = version switch
      {
        PasswordServiceVersion.Sha1Managed => (IPasswordService)_serviceProvider.GetRequiredService<IPasswordServiceSha1Managed>(),
        PasswordServiceVersion.Rfc2898DeriveBytes => _serviceProvider.GetRequiredService<IPasswordServiceRfc2898DeriveBytes>(),
        _ => throw new AlvedorServerConfigurationException($"Der angeforderte Passwortverschlüsselungsalgorithmus \"{version}\" existiert nicht.")
      };

      return result;
    }
  }
}
