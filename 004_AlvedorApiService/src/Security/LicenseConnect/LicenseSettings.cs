using System;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;

namespace Alvedor.Api.Service.Security.LicenseConnect;

/// <summary>
/// Verbindungsdaten des Lizenzservers. Ports ohne Wert (0) erhalten die Standardports.
/// </summary>
public class LicenseSettings : ILicenseSettings
{
    public const int DefaultDiscoveryPort = 20001;
    public const int DefaultServerPort = 20000;

    public LicenseSettings(Action<LicenseSettings> configure)
    {
        // Configured values are applied first, then ports of zero or below are replaced, so a
        // configured positive port is never overridden.
        configure?.Invoke(this);

        // Die vom Installer geschriebene appsettings.json enthält nur den Hostnamen
        if (DiscoveryPort <= 0)
        {
            DiscoveryPort = DefaultDiscoveryPort;
        }

        if (ServerPort <= 0)
        {
            ServerPort = DefaultServerPort;
        }
    }

    /// <summary>Hostname oder URL (z. B. "http://lizenzserver:20000") des Lizenzservers; leer: Suche per UDP-Broadcast im lokalen Subnetz.</summary>
    public string LicenseServerHostname { get; set; }

    /// <summary>UDP-Port, auf dem der Lizenzserver Suchanfragen beantwortet.</summary>
    public int DiscoveryPort { get; set; }

    /// <summary>HTTP-Port des Lizenzservers.</summary>
    public int ServerPort { get; set; }
}
