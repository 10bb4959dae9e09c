using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Web;
using Alvedor.Api.Web.Contracts;
using Alvedor.Identity.Storage.Database;
using Alvedor.Identity.Storage.Database.Contracts;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Service.Core.Tests;

/// <summary>
/// Der Container der Programmregistrierungen (wie 006's Host) mit dem Datenbankkontext auf SQLite in-memory;
/// Lizenzserver und zentrale Ziele zeigen auf die Ersatzserver.
/// </summary>
public sealed class CoreTestHost : IDisposable
{
    // Ein Modell-Cache für alle Tests: das Modell (immer WartungV2) wird nur einmal gebaut
    private static readonly MemoryCache ModelCache = new(new MemoryCacheOptions());
    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public CoreTestHost(CoreServers servers, Action<IServiceCollection> replace = null, string pushTarget = "alvedor-pushsrv")
    {
        _connection.Open();
        IConfiguration configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["PathBnWin"] = servers.PathBnWin,
            ["CentralTargets:AlvedorPush"] = pushTarget,
            ["CentralTargets:PushUrlTemplate"] = servers.RelayUrl + "relay/{0}/api/push/SendNotification",
            ["CentralTargets:KeycloakTokenUrl"] = servers.RelayUrl + "realms/alvedor-prod/protocol/openid-connect/token",
            ["CentralTargets:OnlineUpdateUrl"] = servers.RelayUrl,
            ["Keycloak:ClientId"] = "alvedor-backend",
            ["Relay:LinkConfigUrl"] = servers.RelayUrl + "Relay/LinkConfig"
        }).Build();

        var services = new ServiceCollection().AddLogging().AddSingleton(configuration);
        services
            .AddAlvedorArtikelModel()
            .AddAlvedorModel(config => config.WartungV2 = true)
            .AddMemoryCache()
            .AddAlvedorSharedComponents()
            .AddAlvedorServices(true, settings =>
            {
                settings.LicenseServerHostname = "localhost";
                settings.ServerPort = servers.LicenseServerPort;
                settings.DiscoveryPort = servers.DiscoveryPort;
            })
            .AddHttpContextAccessor()
            .AddAlvedorWebCollection();
        // Identity-Speicher (im Programm registriert ihn 009): eigene leere SQLite-Datenbank
        services.AddDbContext<IPersistedGrantDbContext, PersistedGrantDbContext>(options => options.UseSqlite("DataSource=:memory:"));
        SwapToSqlite(services);
        replace?.Invoke(services);

        Provider = services.BuildServiceProvider();
        using var scope = Provider.CreateScope();
        scope.ServiceProvider.GetRequiredService<IAlvedorContext>().Database.EnsureCreated();
    }

    public ServiceProvider Provider { get; }

    public async Task SeedAsync(Action<IAlvedorContext> seed)
    {
        using var scope = Provider.CreateScope();
        var ctx = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        seed(ctx);
        await ctx.SaveChangesAsync();
    }

    public async Task<T> RunAsync<TService, T>(Func<TService, Task<T>> action)
    {
        using var scope = Provider.CreateScope();
        return await action(scope.ServiceProvider.GetRequiredService<TService>());
    }

    public void Dispose()
    {
        Provider.Dispose();
        _connection.Dispose();
    }

    /// <summary>Nur die DbContextOptions des Alvedor-Kontexts gegen SQLite tauschen (wie tests/Alvedor.Api.Model.Tests).</summary>
    private void SwapToSqlite(IServiceCollection services)
    {
        var descriptor = services.Single(d => d.ServiceType.IsGenericType
                                              && d.ServiceType.GetGenericTypeDefinition() == typeof(DbContextOptions<>)
                                              && typeof(IAlvedorContext).IsAssignableFrom(d.ServiceType.GenericTypeArguments[0]));
        var builder = (DbContextOptionsBuilder)Activator.CreateInstance(
            typeof(DbContextOptionsBuilder<>).MakeGenericType(descriptor.ServiceType.GenericTypeArguments[0]))!;
        builder.UseSqlite(_connection).UseMemoryCache(ModelCache);
        services.Remove(descriptor);
        services.AddSingleton(descriptor.ServiceType, builder.Options);
    }
}
