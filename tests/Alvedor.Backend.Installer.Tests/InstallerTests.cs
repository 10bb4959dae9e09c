/*
 * Runs Installer through a real license chain built by CreateInstaller, pointing the static Init
 * paths at a per-test TempFolder before each call. Tests check the keys written to
 * appsettings.json, that kunde.json appears only where the assets folder exists, and that zip
 * extraction replaces the target folder. They also check that RenameFiles empties folders but
 * keeps a renamed font, and that StartInstallation stops when a separately started license server
 * refuses. Progress values reported during installation are collected by ProgressRecorder and
 * compared as a sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Alvedor.Api.Service.Security.LicenseConnect;
using Alvedor.Api.Service.Security.LicenseConnect.Broadcast;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Alvedor.Backend.Installer.Tests;

public class InstallerTests
{
    [Fact]
    public void CreateBackendServiceAppsettingsJson_WritesTheKeysTheServiceReads()
    {
        using var folder = new TempFolder();
        // Init.AppsettingsJsonPath is static, so it must be set before the installer writes, or
        // the file would go to the default location.
        Init.AppsettingsJsonPath = Path.Combine(folder.Path, "appsettings.json");

        // The link id "KWP_1" is expected both as Identity.LinkId and as Relay.Username, and the
        // api key is expected as Relay.Password.
        CreateInstaller(new LicenseSettings(s => { })).CreateBackendServiceAppsettingsJson("lizenzserver", "\\\\SERVER\\Bnwin", "KWP_1", "api-key");

        JObject json = JObject.Parse(File.ReadAllText(Init.AppsettingsJsonPath));
        Assert.Equal("lizenzserver", (string)json["LicenseServerHostname"]);
        Assert.Equal("\\\\SERVER\\Bnwin", (string)json["PathBnWin"]);
        // BaseUri and Relay.Url come from Init, not from the arguments. TargetName "pwa" and the
        // first Serilog sink are fixed values.
        Assert.Equal(Init.IdentityUrl, (string)json.SelectToken("Identity.BaseUri"));
        Assert.Equal("KWP_1", (string)json.SelectToken("Identity.LinkId"));
        Assert.Equal("pwa", (string)json.SelectToken("Identity.TargetName"));
        Assert.Equal(Init.RelayUrl, (string)json.SelectToken("Relay.Url"));
        Assert.Equal("KWP_1", (string)json.SelectToken("Relay.Username"));
        Assert.Equal("api-key", (string)json.SelectToken("Relay.Password"));
        Assert.Equal("Console", (string)json.SelectToken("Serilog.WriteTo[0].Name"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CreateKundeJson_OnlyWhereTheAppIsInstalled(bool assetsExist)
    {
        using var folder = new TempFolder();
        // The assets folder is created only when assetsExist. The assertion below then requires
        // CreateKundeJson to write nothing when the folder is missing, instead of creating it.
        Init.AssetsPath = Path.Combine(folder.Path, "wwwroot", "bnapp", "assets");
        Init.KundeJsonPath = Path.Combine(Init.AssetsPath, "kunde.json");
        if (assetsExist)
        {
            Directory.CreateDirectory(Init.AssetsPath);
        }

        CreateInstaller(new LicenseSettings(s => { })).CreateKundeJson("KWP-1");

        Assert.Equal(assetsExist, File.Exists(Init.KundeJsonPath));
        if (assetsExist)
        {
            Assert.Equal("KWP-1", (string)JObject.Parse(File.ReadAllText(Init.KundeJsonPath))["kundenkuerzel"]);
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ExtractFiles_ReplacesTheFolder(bool destinationExists)
    {
        using var folder = new TempFolder();
        string zip = Path.Combine(folder.Path, "Backend Service.zip");
        // The archive holds a single entry, wwwroot/index.html, with the text "neu". Disposing the
        // archive before extraction finishes writing the zip.
        using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        {
            using var writer = new StreamWriter(archive.CreateEntry("wwwroot/index.html").Open());
            writer.Write("neu");
        }

        string destination = Path.Combine(folder.Path, "Backend Service");
        if (destinationExists)
        {
            // A leftover file at alt/alt.dll must be gone afterwards, so extraction replaces the
            // destination instead of merging into it.
            folder.Write(Path.Combine("Backend Service", "alt", "alt.dll"), "alt");
        }

        CreateInstaller(new LicenseSettings(s => { })).ExtractFiles(zip, destination);

        Assert.Equal("neu", File.ReadAllText(Path.Combine(destination, "wwwroot", "index.html")));
        Assert.False(Directory.Exists(Path.Combine(destination, "alt")));
    }

    [Fact]
    public void RenameFiles_EmptiesTheFolderAtEveryLevelAndKeepsFontsRenamed()
    {
        using var folder = new TempFolder();
        // One file at top level, one font, and one file in a subfolder cover the "every level" and
        // "fonts" parts of the test name.
        folder.Write("Alvedor.Api.Svc.dll", "alt");
        folder.Write("arial.ttf", "font");
        folder.Write(Path.Combine("wwwroot", "index.html"), "alt");

        CreateInstaller(new LicenseSettings(s => { })).RenameFiles(folder.Path);

        Assert.False(File.Exists(Path.Combine(folder.Path, "Alvedor.Api.Svc.dll")));
        Assert.False(File.Exists(Path.Combine(folder.Path, "arial.ttf")));
        // The font survives under a new name: exactly one file whose name starts with "arial.ttf2"
        // must exist.
        Assert.Single(Directory.GetFiles(folder.Path, "arial.ttf2*"));
        Assert.Empty(Directory.GetFiles(Path.Combine(folder.Path, "wwwroot")));
    }

    [Fact]
    public async Task StartInstallation_StopsAtTheRefusedLicence()
    {
        using var server = LicenseServerReplacement.Start();
        using var folder = new TempFolder();
        string bnwin = Path.Combine(folder.Path, "bnwin");
        // LicServer points at the local server's port and bnCCNeu=WebLizenz is set, so
        // installation reaches the license request and gets refused.
        string bnContrl = folder.Write(Path.Combine("bnwin", "BnContrl.ini"), $"[Allgemein]\nLicServer=http://localhost:{server.Port}\n[ALVEDOR]\nbnCCNeu=WebLizenz\n");
        Init.AppsettingsJsonPath = Path.Combine(folder.Path, "appsettings.json");
        var settings = new LicenseSettings(s => { });
        var progress = new ProgressRecorder();

        var refusal = await Assert.ThrowsAsync<InvalidOperationException>(
            () => CreateInstaller(settings).StartInstallation(bnwin, bnContrl, CancellationToken.None, progress));

        Assert.Contains("verweigert (403", refusal.Message);
        // The host name is copied from LicServer into the shared settings before the refusal
        // happens.
        Assert.Equal($"http://localhost:{server.Port}", settings.LicenseServerHostname);
        // Only steps 0, 1 and 2 are reported and appsettings.json is never written, so
        // installation stops at the license step.
        Assert.Equal(new[] { 0, 1, 2 }, progress.Steps);
        Assert.False(File.Exists(Init.AppsettingsJsonPath));
    }

    /// <summary>
    /// The same LicenseSettings instance goes to the adapter, the communication factory and the
    /// Installer, so values the installer stores in it can be read back by the test, as with
    /// LicenseServerHostname.
    /// </summary>
    private static Installer CreateInstaller(LicenseSettings settings)
    {
        var connector = new LicenseConnector(
            new LicenseAdapter(settings, new CommunicationFactory(settings, new UdpClientFactory())),
            new LicenseValidator(),
            new LicenseParser());
        return new Installer(new AlvedorAccess(connector), settings);
    }

    private sealed class ProgressRecorder : IProgress<int>
    {
        public List<int> Steps { get; } = new List<int>();

        public void Report(int value)
        {
            // The lock keeps List.Add from running concurrently if Report is called from more than
            // one thread.
            lock (Steps)
            {
                Steps.Add(value);
            }
        }
    }
}
