using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Alvedor.Identity.Storage.Database;

namespace Alvedor.Identity.Storage
{
    public static class ServiceProviderExtensions
    {
        public static void MigrateAllIdentityDbContexts(this IServiceProvider provider)
        {
            using(IServiceScope scope = provider.CreateScope())
            {
                foreach(DbContext dbContext in scope.ServiceProvider.GetIdentityDbContextes())
                {
                    dbContext.Database.Migrate();
                }
            }
        }

        static IEnumerable<DbContext> GetIdentityDbContextes(this IServiceProvider provider)
        {
            if (provider == null)
            {
                throw new AlvedorServerConfigurationException("provider is null.");
            }
            yield return provider.GetRequiredService<ConfigurationDbContext>();
            yield return provider.GetRequiredService<PersistedGrantDbContext>();
        }
    }
}
