using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Service.Mid.Tests;

/// <summary>
/// Der Container der Programmregistrierungen (AddAlvedorModel + AddAlvedorServices wie 006's Host), in dem nur die
/// DbContextOptions des Alvedor-Kontexts gegen SQLite in-memory getauscht sind. Aufrufe laufen als angemeldeter Benutzer
/// (Claim "benutzername", Mandant über ?mandant=).
/// </summary>
public sealed class MidTestHost : IDisposable
{
    public const string Mandant = "M1";
    private const string Familien = """<section name="Adressen" pfad="SQL:|localhost|ALV_Adressen||u|p" /><section name="Wartung" pfad="SQL:|localhost|ALV_Wartung||u|p" /><section name="Benutzerdaten" pfad="" /><section name="Katalogssteuerdatei" pfad="" />""";
    // Ohne Fremdschlüsselprüfung wie die Bestandsdatenbank: ALVEDOR speichert -1/0 als "kein Bezug" (Ansprechpartner, Selekt, Priorität …).
    private readonly SqliteConnection _connection = new("DataSource=:memory:;Foreign Keys=False");
    private readonly string _pathBnWin = Directory.CreateTempSubdirectory("alvedor-mid-").FullName;

    public MidTestHost(bool wartungV2 = true, Action<IServiceCollection> replace = null)
    {
        _connection.Open();
        File.WriteAllText(Path.Combine(_pathBnWin, "BnSettings.xml"), $"""
            <?xml version="1.0" encoding="utf-8"?>
            <mandanten>
              <mandant id="default"><dbfamilie>{Familien}</dbfamilie></mandant>
              <mandant id="{Mandant}"><dbfamilie>{Familien}</dbfamilie></mandant>
            </mandanten>
            """);
        File.WriteAllText(Path.Combine(_pathBnWin, "bnContrl.ini"), "[SQLConnect]\r\nALVEDORUser=SQL:|localhost|ALV_Benutzer||u|p\r\nDATACVER=SQL:|localhost|ALV_Katalog||u|p\r\n");

        IConfiguration configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["PathBnWin"] = _pathBnWin }).Build();
        var services = new ServiceCollection().AddLogging().AddSingleton(configuration);
        // AddMemoryCache vor AddAlvedorModel: sonst gilt (TryAdd) der IMemoryCache, den EF mit SizeLimit in den Container legt,
        // und jeder Cache-Eintrag ohne Größe wirft (siehe Bericht: gilt auch für die Reihenfolge in 006's Program).
        services
            .AddMemoryCache()
            .AddAlvedorArtikelModel()
            .AddAlvedorModel(config => config.WartungV2 = wartungV2)
            .AddAlvedorSharedComponents()
            .AddAlvedorServices(wartungV2, settings => settings.LicenseServerHostname = "localhost")
            .AddHttpContextAccessor()
            .AddAlvedorWebCollection();
        SwapToSqlite(services);
        replace?.Invoke(services);

        Provider = services.BuildServiceProvider();
        using var scope = Provider.CreateScope();
        scope.ServiceProvider.GetRequiredService<IAlvedorContext>().Database.EnsureCreated();
    }

    public ServiceProvider Provider { get; }

    public SqliteConnection Connection => _connection;

    public async Task SeedAsync(Action<IAlvedorContext> seed)
    {
        using var scope = Provider.CreateScope();
        var ctx = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        seed(ctx);
        await ctx.SaveChangesAsync();
    }

    /// <summary>Legt einen aktiven Benutzer mit Zugang zum Mandanten und eigenen Rechten an.</summary>
    public Task AddBenutzerAsync(int id, string kuerzel, params (Recht Recht, RechtLevel Level)[] rechte) => SeedAsync(ctx =>
    {
        var firma = ctx.LogFirmen.Local.FirstOrDefault() ?? ctx.LogFirmen.FirstOrDefault();
        if (firma is null)
        {
            firma = new LogFirmen { FirmenId = 1, FirmenKuerzel = Mandant, FirmenBezeichnung = "Testfirma" };
            ctx.LogFirmen.Add(firma);
        }

        ctx.LogBenutzer.Add(new LogBenutzer { Id = id, Anmeldekuerzel = kuerzel, Aktiv = true, EigeneRechte = true });
        ctx.LogFirmenZugang.Add(new LogFirmenZugang { BenutzerId = id, FirmenId = firma.FirmenId });
        ctx.LogRechte.AddRange(rechte.Select(r => new LogRechte { BenutzerId = id, RechteId = (int)r.Recht, Recht = (int)r.Level, Gruppenrecht = false }));
    });

    /// <summary>Führt die Aktion in einem eigenen Scope aus, angemeldet als <paramref name="benutzer"/>.</summary>
    public async Task<T> RunAsync<TService, T>(string benutzer, Func<TService, Task<T>> action)
    {
        using var scope = Provider.CreateScope();
        var httpContext = new DefaultHttpContext
        {
            User = new ClaimsPrincipal(new ClaimsIdentity([new Claim("benutzername", benutzer), new Claim("client_id", "tests")], "test"))
        };
        httpContext.Request.QueryString = new QueryString("?mandant=" + Mandant);
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = httpContext;
        return await action(scope.ServiceProvider.GetRequiredService<TService>());
    }

    public Task RunAsync<TService>(string benutzer, Func<TService, Task> action)
        => RunAsync<TService, bool>(benutzer, async s => { await action(s); return true; });

    public async Task<T> QueryAsync<T>(Func<IAlvedorContext, Task<T>> query)
    {
        using var scope = Provider.CreateScope();
        return await query(scope.ServiceProvider.GetRequiredService<IAlvedorContext>());
    }

    public void Dispose()
    {
        Provider.Dispose();
        _connection.Dispose();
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
}
