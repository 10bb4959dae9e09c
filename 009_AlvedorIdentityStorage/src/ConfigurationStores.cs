/*
 * Replaces the IdentityServer4 EntityFramework client and resource stores with subclasses that
 * load the same entity graphs as read-only queries. All of them map their results through one
 * shared AutoMapper instance. Each store method runs its query synchronously and wraps the result
 * in an already completed task. A lookup that finds nothing yields null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using IdentityServer4.EntityFramework.Interfaces;
using IdentityServer4.EntityFramework.Mappers;
using IdentityServer4.EntityFramework.Stores;
using IdentityServer4.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Entities = IdentityServer4.EntityFramework.Entities;

namespace Alvedor.Identity.Storage;

/// <summary>
/// Abbildung Entität → Modell mit den Profilen von IdentityServer4.EntityFramework 3.0.0. Dessen eigene Mapper (ClientMappers,
/// ApiResourceMappers, IdentityResourceMappers) scheitern mit AutoMapper 9 ab .NET 8 (TypeInitializationException): AutoMapper 9 prüft für
/// string (IEnumerable&lt;char&gt;) auch die privaten Enumerable-Erweiterungen wie MaxFloat&lt;T&gt; (T : IFloatingPointIeee754&lt;T&gt;).
/// Nur nicht-private Methoden zuzulassen umgeht das; die Profile bleiben dieselben.
/// </summary>
internal static class ConfigurationStoreMapper
{
    /// <summary>
    /// The mapper is built once in the static initializer and shared by every store instance; a
    /// configuration error would surface on first use.
    /// </summary>
    internal static IMapper Mapper { get; } = new MapperConfiguration(cfg =>
    {
        cfg.ShouldMapMethod = m => !m.IsPrivate;
        cfg.AddProfile<ClientMapperProfile>();
        cfg.AddProfile<ApiResourceMapperProfile>();
        cfg.AddProfile<IdentityResourceMapperProfile>();
    }).CreateMapper();

    /// <summary>
    /// The null check lets lookups that find nothing return null without calling the mapper.
    /// </summary>
    internal static T Map<T>(object entity) where T : class => entity == null ? null : Mapper.Map<T>(entity);
}

/// <summary>Client-Store von IdentityServer4.EntityFramework mit <see cref="ConfigurationStoreMapper"/>.</summary>
internal class AlvedorClientStore : ClientStore
{
    public AlvedorClientStore(IConfigurationDbContext context, ILogger<ClientStore> logger) : base(context, logger)
    {
    }

    public override Task<Client> FindClientByIdAsync(string clientId)
    {
        // Each child collection the profile maps must be included, because anything not included
        // is not loaded. AsNoTracking fits because the entities are only read and mapped.
        Entities.Client client = Context.Clients
            .Include(x => x.AllowedGrantTypes).Include(x => x.RedirectUris).Include(x => x.PostLogoutRedirectUris)
            .Include(x => x.AllowedScopes).Include(x => x.ClientSecrets).Include(x => x.Claims)
            .Include(x => x.IdentityProviderRestrictions).Include(x => x.AllowedCorsOrigins).Include(x => x.Properties)
            .AsNoTracking().FirstOrDefault(x => x.ClientId == clientId);
        Logger.LogDebug("{clientId} found in database: {clientIdFound}", clientId, client != null);
        return Task.FromResult(ConfigurationStoreMapper.Map<Client>(client));
    }
}

/// <summary>Resource-Store von IdentityServer4.EntityFramework mit <see cref="ConfigurationStoreMapper"/>.</summary>
internal class AlvedorResourceStore : ResourceStore
{
    public AlvedorResourceStore(IConfigurationDbContext context, ILogger<ResourceStore> logger) : base(context, logger)
    {
    }

    /// <summary>
    /// Each access builds a fresh query; ThenInclude also loads the user claims of every scope.
    /// </summary>
    private IQueryable<Entities.ApiResource> ApiResources => Context.ApiResources
        .Include(x => x.Secrets).Include(x => x.Scopes).ThenInclude(s => s.UserClaims).Include(x => x.UserClaims).Include(x => x.Properties)
        .AsNoTracking();

    private IQueryable<Entities.IdentityResource> IdentityResources => Context.IdentityResources
        .Include(x => x.UserClaims).Include(x => x.Properties).AsNoTracking();

    public override Task<ApiResource> FindApiResourceAsync(string name) =>
        Task.FromResult(ConfigurationStoreMapper.Map<ApiResource>(ApiResources.FirstOrDefault(x => x.Name == name)));

    public override Task<IEnumerable<ApiResource>> FindApiResourcesByScopeAsync(IEnumerable<string> scopeNames)
    {
        // Copying the names into an array lets the Contains call below be translated into a SQL IN
        // list. An empty input gives an empty result.
        string[] names = scopeNames.ToArray();
        // The first ToArray runs the query in the database, and the mapping afterwards runs in
        // memory.
        return Task.FromResult<IEnumerable<ApiResource>>(ApiResources.Where(api => api.Scopes.Any(x => names.Contains(x.Name))).ToArray()
            .Select(ConfigurationStoreMapper.Map<ApiResource>).ToArray());
    }

    public override Task<IEnumerable<IdentityResource>> FindIdentityResourcesByScopeAsync(IEnumerable<string> scopeNames)
    {
        string[] names = scopeNames.ToArray();
        return Task.FromResult<IEnumerable<IdentityResource>>(IdentityResources.Where(x => names.Contains(x.Name)).ToArray()
            .Select(ConfigurationStoreMapper.Map<IdentityResource>).ToArray());
    }

    /// <summary>
    /// Loads and maps every identity and API resource on each call.
    /// </summary>
    public override Task<Resources> GetAllResourcesAsync() => Task.FromResult(new Resources(
        IdentityResources.ToArray().Select(ConfigurationStoreMapper.Map<IdentityResource>).ToArray(),
        ApiResources.ToArray().Select(ConfigurationStoreMapper.Map<ApiResource>).ToArray()));
}
