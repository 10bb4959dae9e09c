/*
 * Creates the identity schema at startup. The configuration context and the persisted grant
 * context are resolved from one scope, in that order, and are disposed with the scope when it
 * closes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Alvedor.Identity.Storage.Database;
using ConfigurationDbContext = IdentityServer4.EntityFramework.DbContexts.ConfigurationDbContext;

namespace Alvedor.Identity.Storage
{
    public static class ServiceProviderExtensions
    {
        public static void MigrateAllIdentityDbContexts(this IServiceProvider provider)
        {
            using(IServiceScope scope = provider.CreateScope())
            {
                // Keine EF-Migrationen im Repo: eine neue oder leere Identity-Datenbank bekommt die Tabellen aller Identity-Kontexte aus
                // deren Modellen (der erste legt sie an), eine bestehende bleibt, wie sie ist.
                bool created = false;
                foreach(DbContext dbContext in scope.ServiceProvider.GetIdentityDbContextes())
                {
                    // Once one context has built the database, the next must call CreateTables
                    // directly. EnsureCreated would find tables already there and return false
                    // without adding its own.
                    if (created)
                    {
                        dbContext.GetService<IRelationalDatabaseCreator>().CreateTables();
                    }
                    else
                    {
                        // EnsureCreated returns false when the database already has tables. In
                        // that case created stays false, and the next context also only calls
                        // EnsureCreated, which leaves it unchanged.
                        created = dbContext.Database.EnsureCreated();
                    }
                }
            }
        }

        /// <summary>
        /// Because this is an iterator, the null check runs on the first enumeration, not when the
        /// method is called.
        /// </summary>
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
