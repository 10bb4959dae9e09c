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
using Alvedor.Api.Service;
using Alvedor.Api.Service.Security.LicenseConnect;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Tests.Shared;

/// <summary>
/// Der Container der Programmregistrierungen (AddAlvedorArtikelModel + AddAlvedorModel + AddAlvedorSharedComponents + AddAlvedorServices
/// + AddAlvedorWebCollection, wie 006's Alvedor.Api.Host sie zusammensetzt) auf einem eigenen PathBnWin-Ordner (BnSettings.xml mit den
/// Mandanten "default" und <see cref="Mandant"/>, bnContrl.ini). Getauscht sind nur die DbContextOptions des Alvedor-Kontexts: SQLite
/// in-memory auf einer offenen Verbindung, ohne Fremdschlüsselprüfung wie die Bestandsdatenbanken (ALVEDOR speichert -1/0 als "kein Bezug").
/// Die Artikeldatenbank (003's Fabrik baut sie mit UseSqlServer) liegt ebenso auf einer eigenen SQLite-Verbindung, <see cref="ArtikelDb"/>.
/// </summary>
public class AlvedorTestHost : IDisposable
{
    public const string Mandant = "M1";
    private const string Familien = """<section name="Adressen" pfad="SQL:|localhost|ALV_Adressen||u|p" /><section name="Aktivitaetenmanagement" pfad="SQL:|localhost|ALV_Aktivitaeten||u|p" /><section name="Wartung" pfad="SQL:|localhost|ALV_Wartung||u|p" /><section name="Benutzerdaten" pfad="" /><section name="Katalogssteuerdatei" pfad="" />""";

    // EF legt je Modell-Cache einen internen Dienstcontainer an (ab 20 ein Fehler): ein Cache je WartungV2-Modus, da das Modell davon abhängt
    private static readonly IMemoryCache[] ModelCaches = [new MemoryCache(new MemoryCacheOptions()), new MemoryCache(new MemoryCacheOptions())];
    private readonly string _pathBnWin = Directory.CreateTempSubdirectory("alvedor-tests-").FullName;

    /// <param name="ini">weitere Sektionen der bnContrl.ini</param>
    /// <param name="settings">Einstellungen neben PathBnWin</param>
    /// <param name="license">Lizenzeinstellungen neben dem Lizenzserver localhost</param>
    /// <param name="replace">weitere Registrierungen oder Ersatz, nach dem Tausch der DbContextOptions</param>
    public AlvedorTestHost(bool wartungV2 = true, string ini = "", IDictionary<string, string> settings = null, Action<LicenseSettings> license = null,
        Action<IServiceCollection> replace = null, ServiceProviderOptions options = null)
    {
        Connection.Open();
        ArtikelDb.Open();
        File.WriteAllText(Path.Combine(_pathBnWin, "BnSettings.xml"), $"""
            <?xml version="1.0" encoding="utf-8"?>
            <mandanten>
              <mandant id="default"><dbfamilie>{Familien}</dbfamilie></mandant>
              <mandant id="{Mandant}"><dbfamilie>{Familien}</dbfamilie></mandant>
            </mandanten>
            """);
        // bnContrl.ini ist ANSI (IniHelper liest iso-8859-1)
        File.WriteAllText(Path.Combine(_pathBnWin, "bnContrl.ini"), "[SQLConnect]\r\nALVEDORUser=SQL:|localhost|ALV_Benutzer||u|p\r\nDATACVER=SQL:|localhost|ALV_Katalog||u|p\r\n"
                                                                 + $"[ALVEDOR]\r\nWartungV2={(wartungV2 ? 1 : 0)}\r\n" + ini, Encoding.Latin1);

        var values = new Dictionary<string, string>(settings ?? new Dictionary<string, string>()) { ["PathBnWin"] = _pathBnWin };
        var services = new ServiceCollection().AddLogging().AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(values).Build());
        services
            .AddAlvedorArtikelModel()
            .AddAlvedorModel(config => config.WartungV2 = wartungV2)
            .AddMemoryCache();
        var vorServices = services.Count;
        services
            .AddAlvedorSharedComponents()
            .AddAlvedorServices(wartungV2, licenseSettings =>
            {
                licenseSettings.LicenseServerHostname = "localhost";
                license?.Invoke(licenseSettings);
            })
            .AddHttpContextAccessor()
            .AddAlvedorWebCollection();
        RegistrierteServices = services.Skip(vorServices).ToList();
        SwapToSqlite(services, typeof(IAlvedorContext), Connection, ModelCache(wartungV2));
        services.AddSingleton<IArtikelDbContextFactory>(sp => new SqliteArtikelDbContextFactory(sp, this));
        replace?.Invoke(services);

        Provider = services.BuildServiceProvider(options ?? new ServiceProviderOptions());
        using var scope = Provider.CreateScope();
        scope.ServiceProvider.GetRequiredService<IAlvedorContext>().Database.EnsureCreated();
        using var artikel = CreateArtikelDbContext();
        artikel.Database.EnsureCreated();
    }

    public ServiceProvider Provider { get; }

    public SqliteConnection Connection { get; } = new("DataSource=:memory:;Foreign Keys=False");

    public SqliteConnection ArtikelDb { get; } = new("DataSource=:memory:;Foreign Keys=False");

    /// <summary>Die Registrierungen aus AddAlvedorSharedComponents, AddAlvedorServices, AddHttpContextAccessor und AddAlvedorWebCollection.</summary>
    public IReadOnlyList<ServiceDescriptor> RegistrierteServices { get; }

    public ArtikelDbContext CreateArtikelDbContext() => new(new DbContextOptionsBuilder<ArtikelDbContext>().UseSqlite(ArtikelDb).Options);

    public async Task SeedAsync(Action<IAlvedorContext> seed)
    {
        using var scope = Provider.CreateScope();
        var ctx = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        seed(ctx);
        await ctx.SaveChangesAsync();
    }

    public Task AddBenutzerAsync(int id, string kuerzel, params (Recht Recht, RechtLevel Level)[] rechte) => AddBenutzerAsync(id, kuerzel, null, rechte);

    /// <summary>Legt einen aktiven Benutzer (mit Personal, wenn <paramref name="personalNr"/> gesetzt) mit Zugang zum Mandanten und eigenen Rechten an.</summary>
    public Task AddBenutzerAsync(int id, string kuerzel, int? personalNr, params (Recht Recht, RechtLevel Level)[] rechte) => SeedAsync(ctx =>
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
        if (personalNr.HasValue)
        {
            ctx.Personal.Add(new Alvedor.Api.Model.Entities.Personal.Personal { PersonalNr = personalNr.Value, Name = kuerzel, BenutzerId = kuerzel });
        }
    });

    /// <summary>Führt die Aktion in einem eigenen Scope aus, angemeldet als <paramref name="benutzer"/> (Claim "benutzername", Mandant über ?mandant=); ohne Benutzer ohne HttpContext.</summary>
    public async Task<T> RunAsync<TService, T>(string benutzer, Func<TService, Task<T>> action)
    {
        using var scope = Provider.CreateScope();
        if (benutzer != null)
        {
            var httpContext = new DefaultHttpContext
            {
                User = new ClaimsPrincipal(new ClaimsIdentity([new Claim("benutzername", benutzer), new Claim("client_id", "tests")], "test"))
            };
            httpContext.Request.QueryString = new QueryString("?mandant=" + Mandant);
            scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = httpContext;
        }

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
        Connection.Dispose();
        ArtikelDb.Dispose();
        Directory.Delete(_pathBnWin, true);
    }

    public static IMemoryCache ModelCache(bool wartungV2) => ModelCaches[wartungV2 ? 1 : 0];

    /// <summary>Ersetzt nur die DbContextOptions des Kontexts, der <paramref name="context"/> ist oder implementiert, durch SQLite (ohne <paramref name="modelCache"/> mit eigenem Modell-Cache).</summary>
    public static void SwapToSqlite(IServiceCollection services, Type context, SqliteConnection connection, IMemoryCache modelCache = null)
    {
        var descriptor = services.Single(d => d.ServiceType.IsGenericType
                                              && d.ServiceType.GetGenericTypeDefinition() == typeof(DbContextOptions<>)
                                              && context.IsAssignableFrom(d.ServiceType.GenericTypeArguments[0]));
        var builder = (DbContextOptionsBuilder)Activator.CreateInstance(
            typeof(DbContextOptionsBuilder<>).MakeGenericType(descriptor.ServiceType.GenericTypeArguments[0]))!;
        builder.UseSqlite(connection).UseMemoryCache(modelCache ?? new MemoryCache(new MemoryCacheOptions()));
        services.Remove(descriptor);
        services.AddSingleton(descriptor.ServiceType, builder.Options);
    }

    private sealed class SqliteArtikelDbContextFactory(IServiceProvider provider, AlvedorTestHost host) : IArtikelDbContextFactory
    {
        public IServiceScope GetDbContext(string katalog, out IArtikelDbContext context)
        {
            context = host.CreateArtikelDbContext();
            return provider.CreateScope();
        }
    }
}
