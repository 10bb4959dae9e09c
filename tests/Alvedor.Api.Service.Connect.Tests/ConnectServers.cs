using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using RelayTargets;
using Xunit;

namespace Alvedor.Api.Service.Connect.Tests;

/// <summary>
/// Every test class marked [Collection(ConnectCollection.Name)] shares one ConnectServers instance.
/// xUnit builds it before the first of those classes and disposes it after the last, and it runs
/// those classes one after another rather than in parallel.
/// </summary>
[CollectionDefinition(Name)]
public sealed class ConnectCollection : ICollectionFixture<ConnectServers>
{
    public const string Name = "connect";
}

/// <summary>
/// Die Server, die der Dienst ruft, als Ersatz auf diesem Rechner: stubs/LicenseServer (eigener Prozess, verweigert jede Lizenz)
/// und stubs/RelayTargets (Push-, Mail-, Azure-Relay-Ziele, Token-Endpunkt, Update-Server) im Prozess.
/// </summary>
public sealed class ConnectServers : IDisposable
{
    private readonly Process _licenseServer;
    private readonly WebApplication _relayTargets;

    public ConnectServers()
    {
        LicenseServerPort = FreePort();
        DiscoveryPort = FreePort();
        _licenseServer = Process.Start(new ProcessStartInfo("dotnet",
            $"\"{FindLicenseServerDll()}\" --LicenseServerPort {LicenseServerPort} --LicenseDiscoveryPort {DiscoveryPort}") { RedirectStandardOutput = true });
        // The stub's first line on standard output counts as its start signal. A null line means
        // the stream ended without any output, for example because the process exited.
        var started = Task.Run(() => _licenseServer!.StandardOutput.ReadLine());
        if (!started.Wait(TimeSpan.FromSeconds(60)) || started.Result == null)
        {
            throw new InvalidOperationException("Der Lizenzserver-Ersatz ist nicht gestartet.");
        }

        _relayTargets = RelayTargetsServer.Start(FreePort());
        // Single() expects exactly one bound URL. The trailing slash lets tests append relative
        // paths such as "relay/..." directly.
        RelayUrl = _relayTargets.Urls.Single() + "/";
    }

    public int LicenseServerPort { get; }
    public int DiscoveryPort { get; }
    public string RelayUrl { get; }
    public HttpClient Relay { get; } = new();

    public void Dispose()
    {
        _licenseServer.Kill();
        _licenseServer.Dispose();
        _relayTargets.DisposeAsync().AsTask().Wait();
    }

    /// <summary>
    /// Port 0 makes the OS pick a free loopback port; the listener is stopped again so the real
    /// server can bind that number.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static string FindLicenseServerDll()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            // stubs/LicenseServer/bin, oder daneben bei gemeinsamem Ausgabeordner (dotnet build --artifacts-path)
            foreach (var bin in new[] { Path.Combine(dir.FullName, "stubs", "LicenseServer", "bin"), Path.Combine(dir.FullName, "LicenseServer") })
            {
                if (Directory.Exists(bin))
                {
                    // If several builds exist, such as Debug and Release, the most recently
                    // written LicenseServer.dll wins. A folder that exists but holds no dll makes
                    // First() throw.
                    return Directory.GetFiles(bin, "LicenseServer.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).First();
                }
            }
        }

        throw new FileNotFoundException("stubs/LicenseServer ist nicht gebaut.");
    }
}
