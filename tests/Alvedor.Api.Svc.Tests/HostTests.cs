/*
 * Starts the real web host on a free loopback port, with its identity stores moved to one
 * in-memory SQLite database. It fetches a static file under /bnapp/, expects 404 for a missing
 * file, and then stops the host.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Alvedor.Identity.Storage.Database;
using Alvedor.Tests.Shared;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;
using ConfigurationDbContext = IdentityServer4.EntityFramework.DbContexts.ConfigurationDbContext;

namespace Alvedor.Api.Svc.Tests;

public class HostTests
{
    [Fact]
    public async Task HostServesWwwrootOnItsPortAndStops()
    {
        // Binding to port 0 lets the operating system choose a free port. The listener is stopped
        // at once so the host can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // An in-memory SQLite database exists only while its connection is open, so the connection
        // is opened here and kept until the test ends.
        using var identityDb = new SqliteConnection("DataSource=:memory:");
        identityDb.Open();
        var modelCache = new MemoryCache(new MemoryCacheOptions());

        // appsettings.json und bnwin/ des Programms liegen neben dem Test; die Identity-Datenbank legt der Host beim Start an
        using IHost host = Alvedor.Api.Host.Program.CreateWebHostBuilder(["--Port", port.ToString(), "--PathBnWin", Path.Combine(AppContext.BaseDirectory, "bnwin")], new ServiceCollection())
            .ConfigureServices(services =>
            {
                // Both identity contexts share one connection and one model cache, so they work on
                // the same in-memory database.
                AlvedorTestHost.SwapToSqlite(services, typeof(ConfigurationDbContext), identityDb, modelCache);
                AlvedorTestHost.SwapToSqlite(services, typeof(PersistedGrantDbContext), identityDb, modelCache);
            })
            .Build();
        await host.StartAsync();
        using var client = new HttpClient();

        Assert.Contains("Testkunde", await client.GetStringAsync($"http://localhost:{port}/bnapp/assets/kunde.json"));
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"http://localhost:{port}/bnapp/fehlt.json")).StatusCode);
        await host.StopAsync();
    }
}
