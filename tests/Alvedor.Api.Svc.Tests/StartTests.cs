using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Tests.Shared;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.EntityFramework.Options;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Alvedor.Api.Svc.Tests;

/// <summary>
/// Der Start des Programms, wie ihn ein Benutzer ausführt (eigener Prozess, appsettings.json und bnwin/ im Arbeitsordner), mit seiner
/// SQL-Server-Registrierung gegen den Ersatz aus stubs/SqlServer auf einem freien Port; die Tabellen kommen aus dem Modell (stubs/SqlServerSchema).
/// </summary>
public sealed class StartTests : IDisposable
{
    private readonly SqlServerStandInHost _sql = new();
    /// <summary>
    /// Holds the stub processes and the program process, so Dispose can stop all of them.
    /// </summary>
    private readonly List<IDisposable> _processes = [];

    [Fact]
    public async Task ProgramStartsAgainstTheSqlServerStandInSchedulesTheJobsAndServesTheIdentityServer()
    {
        // Every process gets its own free port. The license server's discovery port is requested
        // separately in the next line.
        int relayPort = StubProcess.FreePort(), licensePort = StubProcess.FreePort(), port = StubProcess.FreePort();
        _processes.Add(StubProcess.Start("RelayLoadBalancer", $"--port {relayPort}", relayPort));
        _processes.Add(StubProcess.Start("LicenseServer", $"--LicenseServerPort {licensePort} --LicenseDiscoveryPort {StubProcess.FreePort()}", licensePort));

        // das Programm mit seinen Dateien, den Einstellungen dieses Tests und den Beispiel-Einstellungen auf dem Port des Ersatzes
        string program = Path.Combine(_sql.Folder, "program");
        // The whole test output folder is copied, so the started program finds its assemblies,
        // appsettings.json and the bnwin samples in its working folder.
        CopyFolder(AppContext.BaseDirectory, program);
        JsonNode settings = JsonNode.Parse(File.ReadAllText(Path.Combine(program, "appsettings.json")))!;
        settings["Port"] = port;
        settings["LicenseServerPort"] = licensePort;
        settings["Relay"]!["LinkConfigUrl"] = $"http://127.0.0.1:{relayPort}/Relay/LinkConfig";
        File.WriteAllText(Path.Combine(program, "appsettings.json"), settings.ToJsonString());

        ServiceProvider provider = _sql.BuildProvider(_sql.CreateBnWin(Path.Combine(program, "bnwin")));
        // The user must exist before the start, because the password grant below signs in as this
        // user.
        await SeedUserAsync(provider);

        var log = new ConcurrentQueue<string>();
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(program, "Alvedor.Api.Svc.dll")}\"") { WorkingDirectory = program, RedirectStandardOutput = true };
        var process = Process.Start(start)!;
        _processes.Add(process);
        // The handler is attached before BeginOutputReadLine, so no line is lost. A null Data
        // marks the end of the stream.
        process.OutputDataReceived += (_, e) => { if (e.Data != null) log.Enqueue(e.Data); };
        process.BeginOutputReadLine();
        // Checks every 200 ms until both the program's ready line and the web host's listening
        // line have appeared.
        for (var waited = Stopwatch.StartNew(); !(log.Any(l => l.Contains("läuft, Strg+C")) && log.Any(l => l.Contains("Now listening on"))); Thread.Sleep(200))
        {
            // Fails after three minutes or as soon as the process exits. The full log is given as
            // the failure message.
            Assert.True(waited.Elapsed < TimeSpan.FromMinutes(3) && !process.HasExited, string.Join("\n", log));
        }

        // Exactly three scheduled nightly jobs must log their next fire time.
        Assert.Equal(3, log.Count(l => l.Contains("Nightly") && l.Contains("will be fired at")));
        Assert.DoesNotContain(log, l => l.Contains("SqlException"));

        // Seeded only after the wait, because the client tables exist only once the program has
        // started.
        await SeedClientAsync(provider);
        using var http = new HttpClient { BaseAddress = new Uri($"http://localhost:{port}") };
        using JsonDocument discovery = JsonDocument.Parse(await http.GetStringAsync("/.well-known/openid-configuration"));
        Assert.EndsWith("/connect/token", discovery.RootElement.GetProperty("token_endpoint").GetString());
        // The known client passes client validation, and the grant fails at the license check with
        // the stub's 403.
        Assert.StartsWith("invalid_grant: Der Lizenzserver hat die Lizenz verweigert (403", await PasswordGrantAsync(http, "alvedor-pwa"));
        // An unknown client id is rejected before the user or the license is checked.
        Assert.StartsWith("invalid_client", await PasswordGrantAsync(http, "unbekannt"));
        Assert.Empty(_sql.Errors);
    }

    private static async Task<string> PasswordGrantAsync(HttpClient http, string clientId)
    {
        using HttpResponseMessage response = await http.PostAsync("/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password", ["client_id"] = clientId, ["scope"] = "alvedor.api", ["username"] = "MUSTER", ["password"] = "Sommer-2026!"
        }));
        using JsonDocument document = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
        // Gives "error: description", or "error: " when the response has no error_description.
        return $"{document.RootElement.GetProperty("error").GetString()}: {(document.RootElement.TryGetProperty("error_description", out JsonElement description) ? description.GetString() : "")}";
    }

    /// <summary>Ein Client in IdentitySrv (dessen Tabellen das Programm beim Start angelegt hat), über SQL Server (den Ersatz).</summary>
    private static async Task SeedClientAsync(ServiceProvider provider)
    {
        string connectionString = provider.GetRequiredService<IDbConnectionStringHelper>().GetIdentityConnectionString();
        // Uses its own ConfigurationDbContext on the identity connection string, independent of
        // the program's container.
        await using var identity = new ConfigurationDbContext(new DbContextOptionsBuilder<ConfigurationDbContext>().UseSqlServer(connectionString).Options, new ConfigurationStoreOptions());
        identity.ApiResources.Add(new ApiResource { Name = "alvedor.api", Scopes = [new ApiScope { Name = "alvedor.api" }] });
        // A public client without a secret that may only use the password grant for the single
        // scope alvedor.api.
        identity.Clients.Add(new Client
        {
            ClientId = "alvedor-pwa", RequireClientSecret = false,
            AllowedGrantTypes = [new ClientGrantType { GrantType = "password" }], AllowedScopes = [new ClientScope { Scope = "alvedor.api" }]
        });
        await identity.SaveChangesAsync();
    }

    /// <summary>Ein Mandant und ein Benutzer mit Passwort, über die Registrierungen des Programms auf SQL Server (den Ersatz).</summary>
    private static async Task SeedUserAsync(ServiceProvider provider)
    {
        using IServiceScope scope = provider.CreateScope();
        var alvedor = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        // A fresh salt is stored with the user and used for the hash below.
        string salt = scope.ServiceProvider.GetRequiredService<IPasswordSaltService>().CreateSalt();
        alvedor.LogFirmen.Add(new LogFirmen { FirmenKuerzel = "default", FirmenBezeichnung = "Beispielfirma" });
        alvedor.LogGrunddaten.Add(new LogGrunddaten { GrdFeld = "Sicheres Passwort Pflicht", GrdInhalt = "True" });
        // The hash input is the login code concatenated with the password that PasswordGrantAsync
        // later sends.
        alvedor.LogBenutzer.Add(new LogBenutzer
        {
            Anmeldekuerzel = "MUSTER", Aktiv = true, Salt = salt,
            HashedPassword = scope.ServiceProvider.GetRequiredService<IPasswordServiceRfc2898DeriveBytes>().ConvertPassword("MUSTER" + "Sommer-2026!", salt)
        });
        await alvedor.SaveChangesAsync();
    }

    private static void CopyFolder(string from, string to)
    {
        // Copies recursively. File.Copy does not overwrite, so the target is expected to be a new
        // folder.
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
        {
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }

        foreach (string folder in Directory.GetDirectories(from))
        {
            CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }
    }

    public void Dispose()
    {
        foreach (IDisposable process in _processes)
        {
            // Entries that are a Process and still running are killed first; every entry is then
            // disposed.
            if (process is Process { HasExited: false } running)
            {
                running.Kill();
            }

            process.Dispose();
        }

        _sql.Dispose();
    }
}
