/*
 * Starts the built LicenseServer.dll as a child dotnet process on two free ports and gives tests
 * its server port; Dispose kills the process. Start treats the first line on standard output as
 * the signal that the server is ready. If no line arrives within 60 seconds, or output closes
 * first, the process is killed and an exception is thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Alvedor.Backend.Installer.Tests;

/// <summary>Startet stubs/LicenseServer (immer ablehnend) auf freien Ports dieses Rechners.</summary>
internal sealed class LicenseServerReplacement : IDisposable
{
    private readonly Process _process;

    private LicenseServerReplacement(Process process, int port)
    {
        _process = process;
        Port = port;
    }

    public int Port { get; }

    public static LicenseServerReplacement Start()
    {
        int port = FreePort();
        // Only the server port is kept. The discovery port just has to be free so the child can
        // bind it.
        var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{FindDll()}\" --LicenseServerPort {port} --LicenseDiscoveryPort {FreePort()}")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        });
        var server = new LicenseServerReplacement(process, port);
        // ReadLine runs on its own task so the wait can time out. A null result means output ended
        // without a line.
        Task<string> firstLine = Task.Run(() => process.StandardOutput.ReadLine());
        if (!firstLine.Wait(TimeSpan.FromSeconds(60)) || firstLine.Result == null)
        {
            // The process is killed before throwing so a failed start does not leave it running.
            server.Dispose();
            throw new InvalidOperationException("Der Lizenzserver-Ersatz ist nicht gestartet.");
        }

        return server;
    }

    public void Dispose()
    {
        if (!_process.HasExited)
        {
            _process.Kill();
        }

        _process.Dispose();
    }

    private static int FreePort()
    {
        // Binding to port 0 lets the OS pick a free port. The listener is stopped at once so the
        // port is free for the child.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static string FindDll()
    {
        // Walks up from the test's base directory to the first ancestor containing
        // stubs/LicenseServer/bin. Among every LicenseServer.dll below it, the most recently
        // written one is taken.
        for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string bin = Path.Combine(dir.FullName, "stubs", "LicenseServer", "bin");
            if (Directory.Exists(bin))
            {
                return Directory.GetFiles(bin, "LicenseServer.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).First();
            }
        }

        throw new FileNotFoundException("stubs/LicenseServer ist nicht gebaut.");
    }
}
