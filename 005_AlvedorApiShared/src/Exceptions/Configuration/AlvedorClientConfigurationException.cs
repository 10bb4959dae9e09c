using System;

namespace Alvedor.Api.Shared.Exceptions.Configuration;

/// <summary>
/// Eine Ausnahme, wenn die Konfiguration des Clients fehlt oder fehlerhaft ist
/// </summary>
public class AlvedorClientConfigurationException : Exception
{
    /// <summary>
    /// Carries only a message, without an inner exception.
    /// </summary>
    public AlvedorClientConfigurationException(string message)
        : base(message)
    {
    }
}
