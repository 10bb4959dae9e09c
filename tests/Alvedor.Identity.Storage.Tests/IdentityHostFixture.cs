/*
 * Runs the program's real web host for the identity tests on free ports, next to two stub
 * processes standing in for the license server and the relay load balancer. Both identity contexts
 * and the main context run on in-memory SQLite. xUnit calls InitializeAsync once before the tests
 * of a class that uses this fixture and DisposeAsync after them. InitializeAsync opens the
 * connections, starts the stubs, and builds and starts the host with arguments pointing at the
 * stubs. It then seeds a client, resources and a user, and only after that creates the HttpClient
 * the tests use. DisposeAsync tears everything down in reverse.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Tests.Shared;
using IdentityServer4.EntityFramework.Entities;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;
using ConfigurationDbContext = IdentityServer4.EntityFramework.DbContexts.ConfigurationDbContext;
using PersistedGrantDbContext = Alvedor.Identity.Storage.Database.PersistedGrantDbContext;

namespace Alvedor.Identity.Storage.Tests;

/// <summary>
/// Der Web-Host des Programms (Alvedor.Api.Host.Program.CreateWebHostBuilder) auf einem freien Port, mit dem Lizenzserver- und dem
/// Relay-Loadbalancer-Ersatz aus stubs/. Getauscht sind nur die DbContextOptions: Identity-Datenbank und ALVEDOR-Datenbank je eine
/// SQLite-in-memory-Verbindung. Die Identity-Tabellen legt der Host beim Start an (MigrateAllIdentityDbContexts).
/// </summary>
public sealed class IdentityHostFixture : IAsyncLifetime
{
    /// <summary>
    /// These values are shared with the tests: what SeedAsync writes is what the tests request, so
    /// changing one value changes both sides.
    /// </summary>
    public const string ClientId = "alvedor-pwa";
    public const string ApiScope = "alvedor.api";
    public const string UserName = "MUSTER";
    public const string Password = "Sommer-2026!";

    /// <summary>
    /// Each in-memory SQLite connection has its own database, which lives only while that
    /// connection is open. Both are opened first and closed last in DisposeAsync, and the two
    /// identity contexts share _identityDb.
    /// </summary>
    private readonly SqliteConnection _identityDb = new("DataSource=:memory:");
    private readonly SqliteConnection _alvedorDb = new("DataSource=:memory:");
    private StubProcess _relayLoadBalancer;

    public StubProcess LicenseServer { get; private set; }
    public IHost Host { get; private set; }
    public HttpClient Http { get; private set; }
    public int RelayPort { get; private set; }

    /// <summary>Aussteller wie RelayConnectService.BuildAuthorityUrlAsync ihn aus der Antwort des Loadbalancers bildet.</summary>
    public string Authority => $"http://127.0.0.1:{RelayPort}/relay/link1/pwa";

    public async Task InitializeAsync()
    {
        _identityDb.Open();
        _alvedorDb.Open();
        int licensePort = StubProcess.FreePort(), port = StubProcess.FreePort();
        RelayPort = StubProcess.FreePort();
        LicenseServer = StubProcess.Start("LicenseServer", $"--LicenseServerPort {licensePort} --LicenseDiscoveryPort {StubProcess.FreePort()}", licensePort);
        _relayLoadBalancer = StubProcess.Start("RelayLoadBalancer", $"--port {RelayPort}", RelayPort);

        string[] args =
        [
            "--Port", port.ToString(), "--PathBnWin", Path.Combine(AppContext.BaseDirectory, "bnwin"),
            "--LicenseServerHostname", "localhost", "--LicenseServerPort", licensePort.ToString(),
            "--Identity:BaseUri", "https://identity.alvedor.example", "--Identity:LinkId", "Link1", "--Identity:TargetName", "PWA",
            "--Relay:LinkConfigUrl", $"http://127.0.0.1:{RelayPort}/Relay/LinkConfig"
        ];
        // This ConfigureServices runs after the program's own registrations, so SwapToSqlite finds
        // and replaces the program's DbContextOptions. SwapToSqlite uses Single, which throws if
        // no options or several options match a context.
        Host = Alvedor.Api.Host.Program.CreateWebHostBuilder(args, new ServiceCollection())
            .ConfigureServices(services =>
            {
                AlvedorTestHost.SwapToSqlite(services, typeof(ConfigurationDbContext), _identityDb);
                AlvedorTestHost.SwapToSqlite(services, typeof(PersistedGrantDbContext), _identityDb);
                AlvedorTestHost.SwapToSqlite(services, typeof(IAlvedorContext), _alvedorDb);
            })
            .Build();
        await Host.StartAsync();
        await SeedAsync();
        Http = new HttpClient { BaseAddress = new Uri($"http://localhost:{port}") };
    }

    /// <summary>
    /// One scope serves both contexts. The seeded client needs no secret and may only use the
    /// password grant and the one API scope.
    /// </summary>
    private async Task SeedAsync()
    {
        using IServiceScope scope = Host.Services.CreateScope();
        var config = scope.ServiceProvider.GetRequiredService<ConfigurationDbContext>();
        config.IdentityResources.Add(new IdentityResource { Name = "openid", UserClaims = [new IdentityClaim { Type = "sub" }] });
        config.ApiResources.Add(new ApiResource { Name = ApiScope, Scopes = [new ApiScope { Name = ApiScope }] });
        config.Clients.Add(new Client
        {
            ClientId = ClientId,
            RequireClientSecret = false,
            AllowedGrantTypes = [new ClientGrantType { GrantType = "password" }],
            AllowedScopes = [new ClientScope { Scope = ApiScope }]
        });
        await config.SaveChangesAsync();

        // Benutzer mit PBKDF2-Passwort ("Sicheres Passwort Pflicht"), so wie AccountService.ResetPasswordAsync es speichert
        var alvedor = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        alvedor.Database.EnsureCreated();
        string salt = scope.ServiceProvider.GetRequiredService<IPasswordSaltService>().CreateSalt();
        alvedor.LogGrunddaten.Add(new LogGrunddaten { GrdFeld = "Sicheres Passwort Pflicht", GrdInhalt = "True" });
        // The hash input is the user name directly followed by the password, together with a fresh
        // salt that is stored on the same row.
        alvedor.LogBenutzer.Add(new LogBenutzer
        {
            Anmeldekuerzel = UserName,
            Aktiv = true,
            Salt = salt,
            HashedPassword = scope.ServiceProvider.GetRequiredService<IPasswordServiceRfc2898DeriveBytes>().ConvertPassword(UserName + Password, salt)
        });
        await alvedor.SaveChangesAsync();
    }

    /// <summary>
    /// Null checks cover an InitializeAsync that failed partway. The connections go last, which
    /// discards both in-memory databases.
    /// </summary>
    public async Task DisposeAsync()
    {
        Http?.Dispose();
        if (Host != null)
        {
            await Host.StopAsync();
            Host.Dispose();
        }

        LicenseServer?.Dispose();
        _relayLoadBalancer?.Dispose();
        _identityDb.Dispose();
        _alvedorDb.Dispose();
    }
}
