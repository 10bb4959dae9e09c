/*
 * Writes BnSettings.xml and bnContrl.ini into a new temporary folder on construction. It then
 * builds service collections whose configuration points PathBnWin at that folder, so the model
 * reads these files. Dispose deletes the folder and its contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alvedor.Api.Shared;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Model.Tests;

/// <summary>
/// Ein PathBnWin-Ordner mit BnSettings.xml (Mandanten) und bnContrl.ini, und der Container aus AddAlvedorModel darauf.
/// </summary>
public sealed class TestSettings : IDisposable
{
    /// <summary>
    /// Path fields split at '|' into the SQL marker, server, database, an empty field, user and
    /// password. The access tenant has no SQL path at all, and firma2 has no Wartung section.
    /// </summary>
    public const string Xml = """
        <?xml version="1.0" encoding="utf-8"?>
        <mandanten>
          <mandant id="default">
            <dbfamilie>
              <section name="Adressen" pfad="SQL:|srv1|ALV_Adressen||u1|p1" />
              <section name="Wartung" pfad="SQL:|srv1|ALV_Wartung||u1|p1" />
              <section name="Benutzerdaten" pfad="" />
              <section name="Katalogssteuerdatei" pfad="" />
            </dbfamilie>
            <lohndaten><section name="Mittellohn" value="42,5" /></lohndaten>
          </mandant>
          <mandant id="firma2">
            <dbfamilie>
              <section name="Adressen" pfad="SQL:|srv2|F2_Adressen||u2|p2" />
              <section name="Benutzerdaten" pfad="" />
            </dbfamilie>
          </mandant>
          <mandant id="access">
            <dbfamilie>
              <section name="Adressen" pfad="C:\bnwin\Adressen.mdb" />
            </dbfamilie>
          </mandant>
        </mandanten>
        """;

    /// <summary>
    /// The ALVEDORUser path ends after the database and has no login, so it gets one from
    /// DatabaseLoginSuffix. The DATACVER path carries its own login.
    /// </summary>
    public const string Ini = """
        [SQLConnect]
        ALVEDORUser=SQL:|srvUser|ALV_Benutzer|
        DATACVER=SQL:|srvKat|ALV_Katalog||u1|p1
        """;

    /// <summary>
    /// Each instance gets its own folder, with a random name under the prefix, so parallel test
    /// instances do not share settings files.
    /// </summary>
    public string PathBnWin { get; } = Directory.CreateTempSubdirectory("alvedor-model-").FullName;

    public TestSettings()
    {
        File.WriteAllText(Path.Combine(PathBnWin, "BnSettings.xml"), Xml);
        File.WriteAllText(Path.Combine(PathBnWin, "bnContrl.ini"), Ini);
    }

    /// <summary>
    /// Each call returns a new collection. The login suffix begins with '|', so appending it to the
    /// ALVEDORUser path gives the same layout as the XML paths, with the empty field before user
    /// and password.
    /// </summary>
    public IServiceCollection Services(bool wartungV2) => new ServiceCollection()
        .AddLogging()
        .AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["PathBnWin"] = PathBnWin, ["DatabaseLoginSuffix"] = "|dbadmin|geheim" }).Build())
        .AddAlvedorSharedComponents()
        .AddAlvedorModel(config => config.WartungV2 = wartungV2);

    /// <summary>
    /// Deletes recursively, so both written files go with the folder.
    /// </summary>
    public void Dispose() => Directory.Delete(PathBnWin, true);
}
