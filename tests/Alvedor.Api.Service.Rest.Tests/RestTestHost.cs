using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Model.Entities.Grunddaten;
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

namespace Alvedor.Api.Service.Rest.Tests;

/// <summary>
/// Der Container der Programmregistrierungen (AddAlvedorArtikelModel + AddAlvedorModel + AddAlvedorSharedComponents + AddAlvedorServices
/// + AddAlvedorWebCollection, wie 006's Programme sie zusammensetzen). Getauscht sind nur die DbContextOptions des Alvedor-Kontexts
/// (SQLite in-memory, wie tests/Alvedor.Api.Model.Tests). Aufrufe laufen als angemeldeter Benutzer (Claim "benutzername", Mandant über ?mandant=).
/// SQLite bekommt ein LIKE mit den Zeichenklassen von SQL Server ("[0-9]"), die der Nummernkreis in seinen Mustern benutzt.
/// Fremdschlüssel prüft SQLite hier nicht: die Datenbanken der Altprogramme haben keine (der Code schreibt z. B. Hauptmonteur -1 für "keiner").
/// </summary>
public sealed class RestTestHost : IDisposable
{
    public const string Mandant = "M1";
    private readonly SqliteConnection _connection = new("DataSource=:memory:;Foreign Keys=False");
    private readonly string _pathBnWin = Directory.CreateTempSubdirectory("alvedor-rest-").FullName;

    public RestTestHost(bool wartungV2 = true, string iniZusatz = "", Action<IServiceCollection> replace = null, ServiceProviderOptions options = null)
    {
        _connection.Open();
        _connection.CreateFunction("like", (string muster, string wert) => SqlServerLike(muster, wert), isDeterministic: true);
        File.WriteAllText(Path.Combine(_pathBnWin, "BnSettings.xml"), $"""
            <?xml version="1.0" encoding="utf-8"?>
            <mandanten>
              <mandant id="default"><dbfamilie><section name="Adressen" pfad="SQL:|localhost|ALV_Adressen||u|p" /><section name="Benutzerdaten" pfad="SQL:|localhost|ALV_Benutzer||u|p" /></dbfamilie></mandant>
              <mandant id="{Mandant}"><dbfamilie><section name="Adressen" pfad="SQL:|localhost|ALV_Adressen||u|p" /><section name="Benutzerdaten" pfad="SQL:|localhost|ALV_Benutzer||u|p" /></dbfamilie></mandant>
            </mandanten>
            """);
        File.WriteAllText(BnContrlIni, "[SQLConnect]\r\nALVEDORUser=SQL:|localhost|ALV_Benutzer||u|p\r\n"
                                       + $"[ALVEDOR]\r\nWartungV2={(wartungV2 ? "1" : "0")}\r\n" + iniZusatz);

        Services = new ServiceCollection().AddLogging().AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["PathBnWin"] = _pathBnWin }).Build());
        Services
            .AddAlvedorArtikelModel()
            .AddAlvedorModel(config => config.WartungV2 = wartungV2)
            .AddMemoryCache();
        var vorServices = Services.Count;
        Services
            .AddAlvedorSharedComponents()
            .AddAlvedorServices(wartungV2, settings => settings.LicenseServerHostname = "localhost")
            .AddHttpContextAccessor()
            .AddAlvedorWebCollection();
        RegistrierteServices = Services.Skip(vorServices).ToList();
        SwapToSqlite(Services);
        replace?.Invoke(Services);

        Provider = Services.BuildServiceProvider(options ?? new ServiceProviderOptions());
        using var scope = Provider.CreateScope();
        scope.ServiceProvider.GetRequiredService<IAlvedorContext>().Database.EnsureCreated();
    }

    public IServiceCollection Services { get; }

    /// <summary>Die Registrierungen aus AddAlvedorSharedComponents, AddAlvedorServices, AddHttpContextAccessor und AddAlvedorWebCollection.</summary>
    public IReadOnlyList<ServiceDescriptor> RegistrierteServices { get; }

    public ServiceProvider Provider { get; }

    public string BnContrlIni => Path.Combine(_pathBnWin, "bnContrl.ini");

    public async Task SeedAsync(Action<IAlvedorContext> seed)
    {
        using var scope = Provider.CreateScope();
        var ctx = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        seed(ctx);
        await ctx.SaveChangesAsync();
    }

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
            ctx.Personal.Add(new Model.Entities.Personal.Personal { PersonalNr = personalNr.Value, Name = kuerzel, BenutzerId = kuerzel });
        }
    });

    /// <summary>Allgemeine Grunddaten (Typ 0), wie der Firmenstamm sie schreibt.</summary>
    public Task AddGrunddatenAsync(params (string Nummer, string Inhalt)[] grunddaten) => SeedAsync(ctx =>
        ctx.GrdFelde.AddRange(grunddaten.Select(g => new GrdFelde { GrdNummer = g.Nummer, GrdInhalt = g.Inhalt, Typ = 0 })));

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

    /// <summary>LIKE wie SQL Server: % und _ und Zeichenklassen [a-z], [^0-9]; ohne Beachtung der Groß-/Kleinschreibung.</summary>
    private static bool SqlServerLike(string muster, string wert)
    {
        if (muster is null || wert is null) return false;
        var regex = new StringBuilder("^");
        for (var i = 0; i < muster.Length; i++)
        {
            var c = muster[i];
            switch (c)
            {
                case '%': regex.Append(".*"); break;
                case '_': regex.Append('.'); break;
                case '[':
                    var ende = muster.IndexOf(']', i + 1);
                    if (ende < 0) { regex.Append(@"\["); break; }
                    var klasse = muster.Substring(i + 1, ende - i - 1);
                    regex.Append('[').Append(klasse.StartsWith('^') ? "^" + Regex.Escape(klasse[1..]).Replace(@"\-", "-") : Regex.Escape(klasse).Replace(@"\-", "-")).Append(']');
                    i = ende;
                    break;
                default: regex.Append(Regex.Escape(c.ToString())); break;
            }
        }

        return Regex.IsMatch(wert, regex.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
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
