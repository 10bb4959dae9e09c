using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Tests.Shared;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Alvedor.Api.Svc.Tests;

/// <summary>
/// Der SQL-Server-Ersatz (stubs/SqlServer) auf einem freien Port mit eigenem Datenordner, die Beispiel-Einstellungen (bnwin/ neben den
/// Tests) auf diesen Port umgestellt, die Tabellen aus dem Modell (stubs/SqlServerSchema) und der Container aus
/// <c>Program.GetServiceCollection</c> mit seiner SQL-Server-Registrierung.
/// </summary>
public sealed class SqlServerStandInHost : IDisposable
{
    public SqlServerStandInHost()
    {
        Port = StubProcess.FreePort();
        // Folder is already set here, because property initializers run before the constructor
        // body.
        SqlServer = StubProcess.Start("SqlServer", $"--port {Port} --data \"{Path.Combine(Folder, "sql")}\"", Port);
    }

    public string Folder { get; } = Directory.CreateTempSubdirectory("alvedor-sqlserver-").FullName;

    public int Port { get; }

    public StubProcess SqlServer { get; }

    /// <summary>
    /// Stays null until BuildProvider runs. Tests use this to build and seed only once.
    /// </summary>
    public ServiceProvider Provider { get; private set; }

    /// <summary>Die Zeilen, in denen der Ersatz einen Fehler meldet.</summary>
    public IEnumerable<string> Errors => SqlServer.Output.Where(l => l.StartsWith("error") || l.StartsWith("cannot translate"));

    /// <summary>Kopiert die Beispiel-Einstellungen nach <paramref name="pathBnWin"/> (auf den Port des Ersatzes) und legt die Tabellen an.</summary>
    public string CreateBnWin(string pathBnWin)
    {
        Directory.CreateDirectory(pathBnWin);
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "bnwin")))
        {
            // Only the exact text |localhost| is changed, e.g. to |localhost,51234|. Any other
            // host form keeps the default port.
            File.WriteAllText(Path.Combine(pathBnWin, Path.GetFileName(file)), File.ReadAllText(file).Replace("|localhost|", $"|localhost,{Port}|"));
        }

        // Runs after the copy, so the tables are created through the rewritten port.
        SqlServerSchema.Program.CreateTables(pathBnWin);
        return pathBnWin;
    }

    /// <summary>Der Container des Programms auf den Beispiel-Einstellungen (angelegt, wenn <paramref name="pathBnWin"/> fehlt).</summary>
    public ServiceProvider BuildProvider(string pathBnWin = null)
    {
        pathBnWin ??= CreateBnWin(Path.Combine(Folder, "bnwin"));
        IConfiguration configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["PathBnWin"] = pathBnWin, ["LicenseServerHostname"] = "localhost" }).Build();
        IServiceCollection services = Program.GetServiceCollection(configuration);
        // Every scope then resolves this configuration, including PathBnWin and the license server
        // host.
        services.Replace(ServiceDescriptor.Scoped(_ => configuration));
        return Provider = services.BuildServiceProvider();
    }

    public async Task SeedAsync(Action<IAlvedorContext> seed)
    {
        using IServiceScope scope = Provider.CreateScope();
        // A fresh context per seed, so no tracked entities carry over between calls.
        var context = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        seed(context);
        // One save after the whole seed action. Saves made inside the action have already run.
        await context.SaveChangesAsync();
    }

    /// <summary>Führt die Aktion in einem eigenen Scope aus, angemeldet als <paramref name="benutzer"/> beim Mandanten default; ohne Benutzer ohne HttpContext.</summary>
    public async Task<T> RunAsync<TService, T>(string benutzer, Func<TService, Task<T>> action)
    {
        using IServiceScope scope = Provider.CreateScope();
        // Without a user no HttpContext is set, which is how a job runs outside a request.
        if (benutzer != null)
        {
            var httpContext = new DefaultHttpContext
            {
                User = new ClaimsPrincipal(new ClaimsIdentity([new Claim("benutzername", benutzer), new Claim("client_id", "tests")], "test"))
            };
            httpContext.Request.QueryString = new QueryString("?mandant=default");
            scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = httpContext;
        }

        return await action(scope.ServiceProvider.GetRequiredService<TService>());
    }

    public Task RunAsync<TService>(string benutzer, Func<TService, Task> action)
        => RunAsync<TService, bool>(benutzer, async s => { await action(s); return true; });

    public void Dispose()
    {
        Provider?.Dispose();
        SqlServer.Dispose();
        Directory.Delete(Folder, true);
    }
}
