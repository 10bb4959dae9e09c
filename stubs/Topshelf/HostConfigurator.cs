// Stand-in for Topshelf's HostConfigurator (and Topshelf.Serilog's UseSerilog): only the calls of 006's Program.
using System;
using Serilog;

namespace Topshelf;

/// <summary>
/// Sammelt die Einstellungen des Dienstes. Anzeigename, Beschreibung, Start-Timeout und verzögerter Autostart
/// betreffen nur einen Windows-Dienst; in der Konsole werden sie nur protokolliert.
/// </summary>
public class HostConfigurator
{
    private readonly HostSettings _settings = new();
    private ILogger _logger = Log.Logger;
    private string _displayName;
    private string _description;
    private TimeSpan _startTimeout;
    private bool _startDelayed;
    private Action<HostSettings, ILogger> _run;

    public void UseSerilog(ILogger logger) => _logger = logger;

    public void SetStartTimeout(TimeSpan timeout) => _startTimeout = timeout;

    public void SetServiceName(string name) => _settings.ServiceName = name;

    public void SetDisplayName(string name) => _displayName = name;

    public void SetDescription(string description) => _description = description;

    public void StartAutomaticallyDelayed() => _startDelayed = true;

    public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
    {
        var service = new ServiceConfigurator<T>();
        configure(service);
        _run = service.Run;
    }

    internal void Run()
    {
        if (_run == null)
        {
            throw new InvalidOperationException("Es wurde kein Dienst konfiguriert.");
        }

        _logger.Information("Dienst {ServiceName} ({DisplayName}: {Description}) läuft in der Konsole; Start-Timeout {StartTimeout}, verzögerter Autostart {StartDelayed} gelten nur für den Windows-Dienst.",
            _settings.ServiceName, _displayName, _description, _startTimeout, _startDelayed);
        _run(_settings, _logger);
    }
}
