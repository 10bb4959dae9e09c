/*
 * Runs a built stub DLL through the dotnet host, collects its console lines in Output, and blocks
 * until a TCP connect to the given loopback port succeeds. It gives up after 60 seconds by
 * disposing the stub and throwing. FindDll walks up from the test output directory to locate the
 * DLL. FreePort asks the OS for an unused loopback port that a caller can hand to the stub.
 * Dispose kills a stub that is still running.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Alvedor.Tests.Shared;

/// <summary>Startet einen Ersatz aus stubs/ (gebaut über die ProjectReference) und wartet, bis er auf seinem Port annimmt.</summary>
public sealed class StubProcess : IDisposable
{
    private readonly Process _process;

    private StubProcess(Process process) => _process = process;

    /// <summary>Was der Ersatz auf die Konsole schreibt.</summary>
    public ConcurrentQueue<string> Output { get; } = new();

    public static StubProcess Start(string name, string arguments, int port)
    {
        var process = new Process
        {
            StartInfo = new ProcessStartInfo("dotnet", $"\"{FindDll(name)}\" {arguments}") { UseShellExecute = false, RedirectStandardOutput = true }
        };
        var stub = new StubProcess(process);
        // The handler is attached before Start and reading begins after it; null Data, which
        // signals end of stream, is not queued.
        process.OutputDataReceived += (_, e) => { if (e.Data != null) stub.Output.Enqueue(e.Data); };
        process.Start();
        process.BeginOutputReadLine();
        // Polls every 100 ms, and a connect that succeeds means the stub is listening. The
        // exception filter only swallows the failure while the process is alive, so a stub that
        // exits early makes the SocketException escape at once instead of waiting out the 60
        // seconds.
        for (var waited = Stopwatch.StartNew(); waited.Elapsed < TimeSpan.FromSeconds(60); Thread.Sleep(100))
        {
            try
            {
                using var client = new TcpClient();
                client.Connect(IPAddress.Loopback, port);
                return stub;
            }
            catch (SocketException) when (!process.HasExited)
            {
            }
        }

        stub.Dispose();
        throw new InvalidOperationException($"Der Ersatz {name} ist nicht gestartet.");
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Binding to port 0 lets the OS choose the port, and stopping the listener frees it again
        // for the stub.
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        if (!_process.HasExited)
        {
            _process.Kill();
        }

        _process.Dispose();
    }

    // stubs/NAME/bin/… im Repo, oder NAME/… neben dem Testprojekt bei --artifacts-path
    private static string FindDll(string name)
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            // Each ancestor directory is checked for both layouts. If several builds match, for
            // example Debug and Release, the most recently written DLL wins.
            foreach (string bin in new[] { Path.Combine(dir.FullName, "stubs", name, "bin"), Path.Combine(dir.FullName, name) })
            {
                string dll = Directory.Exists(bin)
                    ? Directory.GetFiles(bin, name + ".dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault()
                    : null;
                if (dll != null)
                {
                    return dll;
                }
            }
        }

        throw new FileNotFoundException($"stubs/{name} ist nicht gebaut.");
    }
}
