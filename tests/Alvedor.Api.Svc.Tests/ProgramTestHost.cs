/*
 * Builds the service's real container on a throwaway PathBnWin folder and seeds LogFirmen with the
 * given tenant codes. The constructor works in a fixed order: write the two files, build the
 * configuration, replace registrations, build Provider, then seed. With record set, every type in
 * RecordingServices.Services resolves to one shared RecordingServices, which Recorder returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Tests.Shared;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Alvedor.Api.Svc.Tests;

/// <summary>
/// Der Container aus <c>Program.GetServiceCollection</c> auf einem PathBnWin-Ordner (bnContrl.ini, BnSettings.xml) mit
/// den Testeinstellungen statt appsettings.json, dem Alvedor-Kontext auf SQLite in-memory (LogFirmen mit den Mandanten)
/// und, falls gewünscht, den Diensten der Jobs durch <see cref="RecordingServices"/> ersetzt.
/// </summary>
public sealed class ProgramTestHost : IDisposable
{
    /// <summary>
    /// Three mandanten, default, A and B, each with an Adressen section and an empty Benutzerdaten
    /// section. A and B match the tenant codes that the tests pass in.
    /// </summary>
    private const string Xml = """
        <?xml version="1.0" encoding="utf-8"?>
        <mandanten>
          <mandant id="default"><dbfamilie>
            <section name="Adressen" pfad="SQL:|srv|default_Adressen||u|p" /><section name="Benutzerdaten" pfad="" />
          </dbfamilie></mandant>
          <mandant id="A"><dbfamilie>
            <section name="Adressen" pfad="SQL:|srv|A_Adressen||u|p" /><section name="Benutzerdaten" pfad="" />
          </dbfamilie></mandant>
          <mandant id="B"><dbfamilie>
            <section name="Adressen" pfad="SQL:|srv|B_Adressen||u|p" /><section name="Benutzerdaten" pfad="" />
          </dbfamilie></mandant>
        </mandanten>
        """;

    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    /// <summary>
    /// A unique temporary folder per host, so hosts never share BnSettings.xml or bnContrl.ini.
    /// </summary>
    private readonly string _pathBnWin = Directory.CreateTempSubdirectory("alvedor-svc-").FullName;

    public ProgramTestHost(string[] firmen = null, bool wartungV2 = true, string setting = null, bool record = true)
    {
        File.WriteAllText(Path.Combine(_pathBnWin, "BnSettings.xml"), Xml);
        // WartungV2 is written as 1 or 0 from the flag, so the file carries the chosen mode.
        // LicServer is left empty.
        File.WriteAllText(Path.Combine(_pathBnWin, "bnContrl.ini"), $"[Allgemein]\nLicServer=\n\n[ALVEDOR]\nWartungV2={(wartungV2 ? 1 : 0)}\n\n[SQLConnect]\nALVEDORUser=SQL:|srv|ALV_Benutzer||u|p\n");
        var values = new Dictionary<string, string> { ["PathBnWin"] = _pathBnWin, ["LicenseServerHostname"] = "localhost" };
        if (setting != null)
        {
            // The switch named by setting is set to "true", which is how
            // SwitchedOffJobCallsNoService turns a job off.
            values[setting] = "true";
        }

        IConfiguration configuration = new ConfigurationBuilder().AddInMemoryCollection(values).Build();
        IServiceCollection services = Program.GetServiceCollection(configuration);
        // Replace swaps the first IConfiguration registration for a scoped one that returns this
        // configuration.
        services.Replace(ServiceDescriptor.Scoped(_ => configuration));
        // The in-memory database lives only while this connection is open, and the connection
        // stays open until Dispose.
        _connection.Open();
        AlvedorTestHost.SwapToSqlite(services, typeof(IAlvedorContext), _connection, AlvedorTestHost.ModelCache(wartungV2));
        if (record)
        {
            services.AddSingleton<RecordingServices>();
            foreach (Type service in RecordingServices.Services)
            {
                // Each registration resolves to the same singleton, so calls from every scope land
                // in the one log that Recorder exposes.
                services.Replace(ServiceDescriptor.Scoped(service, sp => sp.GetRequiredService<RecordingServices>()));
            }
        }

        Provider = services.BuildServiceProvider();
        using var scope = Provider.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        context.Database.EnsureCreated();
        // FirmenId counts from 1 in the order of firmen. A null array seeds no rows.
        context.LogFirmen.AddRange((firmen ?? []).Select((kuerzel, i) => new LogFirmen { FirmenId = i + 1, FirmenKuerzel = kuerzel }));
        // The constructor blocks on the save because it cannot await.
        context.SaveChangesAsync().GetAwaiter().GetResult();
    }

    public ServiceProvider Provider { get; }

    public RecordingServices Recorder => Provider.GetRequiredService<RecordingServices>();

    public void Dispose()
    {
        // Provider is disposed first, so no service still uses the connection when it closes. The
        // folder is then deleted along with its files.
        Provider.Dispose();
        _connection.Dispose();
        Directory.Delete(_pathBnWin, true);
    }

}
