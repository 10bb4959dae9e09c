using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Web;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;
using Alvedor.Stubs.ElasticSearchServer;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Service.ElasticSearch.Tests;

/// <summary>
/// Der Container der Programmregistrierungen (AddAlvedorModel + AddAlvedorServices wie 006's Host) auf SQLite in-memory, dazu ein
/// Elasticsearch-Ersatz (stubs/ElasticSearchServer) auf einem freien Port. Wie im Programm: der Schalter <c>ElasticSearch=1</c> je
/// Sektion in bnContrl.ini (im Ordner PathBnWin), Server/Port/Benutzer/Passwort aus den Grunddaten (ElasticServer, ElasticPort, …).
/// Der Artikelkatalog liegt auf einer eigenen SQLite-Verbindung (003's Fabrik baut ihn sonst mit UseSqlServer).
/// </summary>
public sealed class EsTestHost : IAsyncDisposable
{
    public const string Mandant = "M1";
    private const string Familien = """<section name="Adressen" pfad="SQL:|localhost|ALV_Adressen||u|p" /><section name="Aktivitaetenmanagement" pfad="SQL:|localhost|ALV_Aktivitaeten||u|p" /><section name="Wartung" pfad="SQL:|localhost|ALV_Wartung||u|p" /><section name="Benutzerdaten" pfad="" /><section name="Katalogssteuerdatei" pfad="" />""";
    private readonly SqliteConnection _connection = new("DataSource=:memory:;Foreign Keys=False");
    private readonly string _pathBnWin = Directory.CreateTempSubdirectory("alvedor-es-").FullName;

    /// <param name="elasticSektionen">Sektionen der bnContrl.ini mit <c>ElasticSearch=1</c>; alle anderen stehen auf 0.</param>
    public EsTestHost(params string[] elasticSektionen)
    {
        Server = ElasticSearchServer.Start(0);
        _connection.Open();
        ArtikelDb.Open();
        File.WriteAllText(Path.Combine(_pathBnWin, "BnSettings.xml"), $"""
            <?xml version="1.0" encoding="utf-8"?>
            <mandanten>
              <mandant id="default"><dbfamilie>{Familien}</dbfamilie></mandant>
              <mandant id="{Mandant}"><dbfamilie>{Familien}</dbfamilie></mandant>
            </mandanten>
            """);
        // bnContrl.ini ist ANSI (IniHelper liest iso-8859-1), die Sektion "Aktivitätenmanagement" hat einen Umlaut.
        var ini = new StringBuilder("[SQLConnect]\r\nALVEDORUser=SQL:|localhost|ALV_Benutzer||u|p\r\nDATACVER=SQL:|localhost|ALV_Katalog||u|p\r\n");
        foreach (var sektion in new[] { "Adressverwaltung", "Aktivitätenmanagement", "Archiv", "Artikelauswahl" })
            ini.Append($"[{sektion}]\r\nElasticSearch={(elasticSektionen.Contains(sektion) ? 1 : 0)}\r\n");
        File.WriteAllText(Path.Combine(_pathBnWin, "bnContrl.ini"), ini.ToString(), Encoding.Latin1);

        IConfiguration configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["PathBnWin"] = _pathBnWin }).Build();
        var services = new ServiceCollection().AddLogging().AddSingleton(configuration);
        services
            .AddMemoryCache()
            .AddAlvedorArtikelModel()
            .AddAlvedorModel(config => config.WartungV2 = true)
            .AddAlvedorSharedComponents()
            .AddAlvedorServices(true, settings => settings.LicenseServerHostname = "localhost")
            .AddHttpContextAccessor()
            .AddAlvedorWebCollection();
        SwapToSqlite(services);
        services.AddSingleton<IArtikelDbContextFactory>(sp => new SqliteArtikelDbContextFactory(sp, ArtikelDb));

        Provider = services.BuildServiceProvider();
        using var scope = Provider.CreateScope();
        var ctx = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        ctx.Database.EnsureCreated();
        ctx.LogGrunddaten.AddRange(
            new LogGrunddaten { GrdFeld = "ElasticServer", GrdInhalt = "http://127.0.0.1" },
            new LogGrunddaten { GrdFeld = "ElasticPort", GrdInhalt = Server.Port.ToString() },
            new LogGrunddaten { GrdFeld = "ElasticUser", GrdInhalt = "elastic" },
            new LogGrunddaten { GrdFeld = "ElasticPassword", GrdInhalt = "geheim" });
        ctx.SaveChangesAsync().GetAwaiter().GetResult();
        using var artikel = SqliteArtikelDbContextFactory.Create(ArtikelDb);
        artikel.Database.EnsureCreated();
    }

    public ElasticSearchServer Server { get; }

    public ServiceProvider Provider { get; }

    public SqliteConnection ArtikelDb { get; } = new("DataSource=:memory:");

    public async Task SeedAsync(Action<IAlvedorContext> seed)
    {
        using var scope = Provider.CreateScope();
        var ctx = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        seed(ctx);
        await ctx.SaveChangesAsync();
    }

    /// <summary>Führt die Aktion in einem eigenen Scope aus, angemeldet als ADMIN im Mandanten M1.</summary>
    public async Task<T> RunAsync<TService, T>(Func<TService, Task<T>> action)
    {
        using var scope = Provider.CreateScope();
        var httpContext = new DefaultHttpContext
        {
            User = new ClaimsPrincipal(new ClaimsIdentity([new Claim("benutzername", "ADMIN"), new Claim("client_id", "tests")], "test"))
        };
        httpContext.Request.QueryString = new QueryString("?mandant=" + Mandant);
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = httpContext;
        return await action(scope.ServiceProvider.GetRequiredService<TService>());
    }

    public Task RunAsync<TService>(Func<TService, Task> action)
        => RunAsync<TService, bool>(async s => { await action(s); return true; });

    /// <summary>Legt die erste Indexgeneration mit ihrem Alias an, wie der Indexierungsdienst es tut (über die Fabrik des Programms).</summary>
    public Task CreateIndexAsync(Index index) => RunAsync<IElasticSearchServiceFactory>(async factory =>
    {
        var indexService = await factory.CreateIndexServiceAsync();
        await indexService.CreateIndexAsync(index);
        await indexService.CreateOrUpdateAliasAsync(index);
    });

    public async ValueTask DisposeAsync()
    {
        await Server.StopAsync();
        await Provider.DisposeAsync();
        _connection.Dispose();
        ArtikelDb.Dispose();
        Directory.Delete(_pathBnWin, true);
    }

    /// <summary>Nur die DbContextOptions des Alvedor-Kontexts gegen SQLite tauschen (wie tests/Alvedor.Api.Model.Tests).</summary>
    private void SwapToSqlite(IServiceCollection services)
    {
        var descriptor = services.Single(d => d.ServiceType.IsGenericType
                                              && d.ServiceType.GetGenericTypeDefinition() == typeof(DbContextOptions<>)
                                              && typeof(IAlvedorContext).IsAssignableFrom(d.ServiceType.GenericTypeArguments[0]));
        var builder = (DbContextOptionsBuilder)Activator.CreateInstance(
            typeof(DbContextOptionsBuilder<>).MakeGenericType(descriptor.ServiceType.GenericTypeArguments[0]))!;
        builder.UseSqlite(_connection).UseMemoryCache(new MemoryCache(new MemoryCacheOptions()));
        services.Remove(descriptor);
        services.AddSingleton(descriptor.ServiceType, builder.Options);
    }

    private sealed class SqliteArtikelDbContextFactory(IServiceProvider provider, SqliteConnection connection) : IArtikelDbContextFactory
    {
        public IServiceScope GetDbContext(string katalog, out IArtikelDbContext context)
        {
            context = Create(connection);
            return provider.CreateScope();
        }

        public static ArtikelDbContext Create(SqliteConnection connection)
            => new(new DbContextOptionsBuilder<ArtikelDbContext>().UseSqlite(connection).Options);
    }
}
