// Stand-in for Topshelf's ServiceConfigurator<T> and its console run host: ConstructUsing, WhenStarted, WhenStopped as 006's Program calls them.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Serilog;

namespace Topshelf;

public class ServiceConfigurator<T> where T : class
{
    private Func<HostSettings, T> _factory;
    private Func<T, HostControl, bool> _start;
    private Func<T, HostControl, bool> _stop;

    public void ConstructUsing(Func<HostSettings, T> factory) => _factory = factory;

    public void WhenStarted(Func<T, HostControl, bool> start) => _start = start;

    public void WhenStopped(Func<T, HostControl, bool> stop) => _stop = stop;

    /// <summary>
    /// Erzeugt den Dienst, startet ihn, wartet auf Strg+C oder SIGTERM und stoppt ihn dann.
    /// </summary>
    internal void Run(HostSettings settings, ILogger logger)
    {
        using var stopRequested = new ManualResetEventSlim();
        void OnSignal(PosixSignalContext context)
        {
            context.Cancel = true;
            logger.Information("{Signal} empfangen, Dienst {ServiceName} wird gestoppt.", context.Signal, settings.ServiceName);
            stopRequested.Set();
        }

        using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, OnSignal);
        using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, OnSignal);

        var control = new ConsoleHostControl(logger);
        T service = _factory(settings);
        if (!_start(service, control))
        {
            logger.Error("Dienst {ServiceName} konnte nicht gestartet werden.", settings.ServiceName);
            return;
        }

        logger.Information("Dienst {ServiceName} läuft, Strg+C beendet ihn.", settings.ServiceName);
        stopRequested.Wait();

        if (!_stop(service, control))
        {
            logger.Error("Dienst {ServiceName} konnte nicht gestoppt werden.", settings.ServiceName);
            return;
        }

        logger.Information("Dienst {ServiceName} wurde gestoppt.", settings.ServiceName);
    }

    private sealed class ConsoleHostControl(ILogger logger) : HostControl
    {
        public void RequestAdditionalTime(TimeSpan timeRemaining) =>
            logger.Debug("Zusätzliche Zeit angefordert: {TimeRemaining}", timeRemaining);
    }
}
