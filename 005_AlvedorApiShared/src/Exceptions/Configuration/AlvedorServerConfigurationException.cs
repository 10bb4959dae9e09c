using System;

namespace Alvedor.Api.Shared.Exceptions.Configuration;

/// <summary>
/// Eine Ausnahme, wenn die Konfiguration des Servers fehlt oder fehlerhaft ist
/// </summary>
public class AlvedorServerConfigurationException : Exception
{
    public AlvedorServerConfigurationException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Keeps the exception from reading the configuration as InnerException.
    /// </summary>
    public AlvedorServerConfigurationException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
