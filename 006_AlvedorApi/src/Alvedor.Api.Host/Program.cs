/*
 * Builds the generic host for the web service. Configuration comes from a required
 * appsettings.json, overridden by command-line arguments. Services come from the caller's
 * collection plus the same registrations the service program makes. The identity server is
 * registered last because its authority URL comes from IRelayConnectService, resolved out of a
 * temporary provider built from everything registered so far. The web part then migrates the
 * identity databases and adds cookie policy, identity server and static files, in that order.
 */
using System;
using System.IO;
using Alvedor.Api.Model;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Service;
using Alvedor.Api.Service.Security.LicenseConnect;
using Alvedor.Api.Shared;
using Alvedor.Api.Web;
using Alvedor.Api.Web.Contracts;
using Alvedor.Identity.Storage;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace Alvedor.Api.Host;

/// <summary>
/// Web-Host des Dienstes: Kestrel auf http://localhost:{Port} (das Relay-Ziel "pwa" zeigt dorthin), statische Dateien aus wwwroot
/// neben dem Programm, die Dienste aus <c>collection</c> und dieselben Registrierungen wie der Container des Dienstprogramms.
/// </summary>
public static class Program
{
    /// <summary>
    /// Used when configuration has no Port value. Because AddCommandLine is added after the JSON
    /// file, an argument such as --Port=5080 overrides the file.
    /// </summary>
    private const int DefaultPort = 5000;

    public static IHostBuilder CreateWebHostBuilder(string[] args, ServiceCollection collection) =>
        new HostBuilder()
            .UseContentRoot(AppContext.BaseDirectory)
            .ConfigureAppConfiguration(config => config.AddJsonFile("appsettings.json", false).AddCommandLine(args))
            .UseSerilog()
            .ConfigureServices((context, services) =>
            {
                // The caller's descriptors are copied before AddProgramServices adds its own. For
                // a service registered in both, resolving a single instance therefore yields the
                // later registration.
                foreach (ServiceDescriptor descriptor in collection)
                {
                    services.Add(descriptor);
                }

                AddProgramServices(services, context.Configuration);
                // [identity]: Identity-Server mit der Relay-Konfiguration (Aussteller, Anwendungs-Hosts) aus IRelayConnectService.BuildAuthorityUrlAsync().
                using (IServiceScope scope = services.BuildServiceProvider().CreateScope())
                {
                    // This provider is separate from the host's, so singletons it creates are not
                    // the ones the running host uses. The call blocks on the async URL lookup
                    // because ConfigureServices is synchronous.
                    services.AddAlvedorIdentityServer(scope.ServiceProvider.GetRequiredService<IRelayConnectService>().BuildAuthorityUrlAsync().GetAwaiter().GetResult());
                }
            })
            .ConfigureWebHost(web => web
                .UseKestrel((context, kestrel) => kestrel.ListenLocalhost(context.Configuration.GetValue<int?>("Port") ?? DefaultPort))
                .Configure(app =>
                {
                    // [identity]: Identity-Datenbank anlegen, Cookie-Richtlinie (SameSite), Identity-Server unter dem Relay-Pfad.
                    app.ApplicationServices.MigrateAllIdentityDbContexts();
                    // Middleware runs in registration order, so the cookie policy is in place
                    // before the identity server writes its cookies.
                    app.UseCookiePolicy();
                    app.UseAlvedorIdentityServer();
                    // Static files come last, so only requests the identity server passes on reach
                    // them.
                    app.UseStaticFiles();
                }));

    /// <summary>
    /// Dieselben Registrierungen wie <c>Alvedor.Api.Svc.Program.GetServiceCollection</c> ohne Dienst und Jobs
    /// (IConfiguration und Logging stellt der Host).
    /// </summary>
    private static void AddProgramServices(IServiceCollection services, IConfiguration configuration)
    {
        var iniHelper = new IniHelper();
        // PathBnWin must be set, otherwise Path.Combine throws ArgumentNullException on the null
        // path.
        string bnContrlIni = Path.Combine(configuration.GetValue<string>("PathBnWin"), "bnContrl.ini");
        string licServer = iniHelper.GetIniValue(bnContrlIni, "Allgemein", "LicServer");
        // Only the exact string "1" switches WartungV2 on; any other value, including "true",
        // leaves it off.
        bool wartungV2 = iniHelper.GetIniValue(bnContrlIni, "ALVEDOR", "WartungV2") == "1";

        services
            .AddAlvedorArtikelModel()
            .AddAlvedorModel(config => config.WartungV2 = wartungV2)
            .AddMemoryCache()
            .AddAlvedorSharedComponents()
            .AddAlvedorServices(wartungV2, (LicenseSettings licenseSettings) =>
            {
                // An empty LicServer entry in the ini file falls back to LicenseServerHostname
                // from configuration.
                licenseSettings.LicenseServerHostname = licServer == "" ? configuration.GetValue<string>("LicenseServerHostname") : licServer;
                // GetValue<int> yields 0 when a key is missing, so absent port settings become 0
                // rather than an error.
                licenseSettings.DiscoveryPort = configuration.GetValue<int>("LicenseDiscoveryPort");
                licenseSettings.ServerPort = configuration.GetValue<int>("LicenseServerPort");
            })
            .AddHttpContextAccessor()
            .AddAlvedorWebCollection();
    }
}
