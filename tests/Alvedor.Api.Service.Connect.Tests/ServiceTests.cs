/*
 * Runs three service-level tasks against the test host. They write the service's status row from
 * log files, download a missing update file, and fetch the updater without a license. Each test
 * prepares its own temporary folders or files and checks afterwards what was or was not written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.ServiceConsole.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Web.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Alvedor.Api.Service.Connect.Tests;

[Collection(ConnectCollection.Name)]
public sealed class ServiceTests(ConnectServers servers)
{
    [Fact]
    public async Task ServiceInfoWriteServiceWritesAndUpdatesItsRowWithTheLogCounts()
    {
        var logs = Directory.CreateTempSubdirectory("alvedor-logs-").FullName;
        // Three lines: one info line, one warning whose text contains "[ERR]", and one error. The
        // configured Alvedor.Api.log path below only has to share this folder.
        File.WriteAllLines(Path.Combine(logs, "Alvedor.Api20250310.log"),
            ["2025-03-10 09:00:00.000 +01:00 [INF] gestartet", "2025-03-10 09:01:00.000 +01:00 [WRN] langsam [ERR] im Text", "2025-03-10 09:02:00.000 +01:00 [ERR] Fehler"]);
        IConfiguration configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Serilog:MinimumLevel:Default"] = "Information",
            ["Serilog:WriteTo:0:Name"] = "Console",
            ["Serilog:WriteTo:1:Name"] = "File",
            ["Serilog:WriteTo:1:Args:path"] = Path.Combine(logs, "Alvedor.Api.log")
        }).Build();
        using var host = new ConnectTestHost(servers);

        // Two runs must update the same row rather than add a second one, and the second run's
        // value 2 becomes the heartbeat interval.
        for (byte lauf = 1; lauf <= 2; lauf++)
        {
            await host.RunAsync<IServiceInfoWriteService, bool>(async s => { await s.WriteMyInformationAsync(lauf, configuration); return true; });
        }

        var row = await host.RunAsync<IAlvedorContext, Model.Entities.ServiceConsole.ServiceLog>(ctx => ctx.ServiceLog.SingleAsync());
        // The folder is deleted before the asserts, so a failing assertion does not leave it
        // behind.
        Directory.Delete(logs, true);
        Assert.Equal((TextConstants.ServiceDisplayName, Environment.MachineName, (byte?)2), (row.ServiceName, row.Machine, row.HeartBeatIntervalMinutes));
        // Errors count 1, not 2: the "[ERR]" inside the warning line's text is not taken as a
        // level.
        Assert.Equal((3, 1, 1, 0), (row.LogLevelLines, row.LogLevelWarnings, row.LogLevelErrors, row.LogLevelFatals));
        // die Stufe wird für die Spalte auf 10 Zeichen gekürzt
        Assert.Equal(("Informatio", logs), (row.LogLevel, row.LogDirectory));
    }

    [Fact]
    public async Task DownloadOfAMissingFileFailsWithoutWritingTheErrorPage()
    {
        // The Guid keeps the name unique, so no earlier run can make File.Exists true.
        string target = Path.Combine(Path.GetTempPath(), "alvedor-download-" + Guid.NewGuid().ToString("N") + ".zip");
        using var host = new ConnectTestHost(servers);

        await Assert.ThrowsAsync<HttpRequestException>(() => host.RunAsync<IHttpConnect, bool>(async c =>
        {
            await c.GetFileAsync(servers.RelayUrl, "ApplikationUpdates/BackendApi", "fehlt.zip", target);
            return true;
        }));
        // The failed request must leave no file at the target, not even one holding the server's
        // error response.
        Assert.False(File.Exists(target));
    }

    [Fact]
    public async Task UpdaterIsDownloadedButNotStartedWithoutLicence()
    {
        var appData = Directory.CreateTempSubdirectory("alvedor-appdata-").FullName;
        var xdgDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // On Linux, .NET resolves LocalApplicationData from XDG_DATA_HOME. The updater therefore
        // lands in this empty folder, where Single() below finds its one subfolder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", appData); // LocalApplicationData unter Linux
        using (var zip = new MemoryStream())
        {
            // leaveOpen true keeps the MemoryStream usable, and the archive must be disposed
            // before ToArray so that its central directory is written.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                await using var writer = new StreamWriter(archive.CreateEntry("Alvedor.Api.Updater.exe").Open());
                await writer.WriteAsync("updater");
            }

            var put = await servers.Relay.PutAsync(servers.RelayUrl + "ApplikationUpdates/BackendApi/Alvedor.Api.Updater-getrennte-Versionierung.zip",
                new ByteArrayContent(zip.ToArray()));
            put.EnsureSuccessStatusCode();
        }
        using var host = new ConnectTestHost(servers);

        await host.RunAsync<IUpdateService, bool>(async s => { await s.StartUpdaterAsync(); return true; });

        var updaterFolder = Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)).Single();
        Assert.Equal("updater", await File.ReadAllTextAsync(Path.Combine(updaterFolder, "Alvedor.Api.Updater.exe")));
        // Die Konfiguration für den Updater entsteht erst mit der Lizenz, direkt vor dessen Start
        Assert.False(File.Exists(Path.Combine(updaterFolder, "UpdaterConfiguration.json")));
        // Restores the variable, which becomes null again if it was unset, so later code in this
        // process sees the usual folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", xdgDataHome);
        Directory.Delete(appData, true);
    }
}
