// Stand-in for Topshelf's HostFactory (Topshelf is not served here): only HostFactory.Run, as 006's Program calls it.
using System;

namespace Topshelf;

/// <summary>
/// Richtet den Dienst ein und lässt ihn in der Konsole laufen, bis Strg+C oder SIGTERM kommt.
/// </summary>
public static class HostFactory
{
    public static void Run(Action<HostConfigurator> configure)
    {
        var configurator = new HostConfigurator();
        configure(configurator);
        configurator.Run();
    }
}
