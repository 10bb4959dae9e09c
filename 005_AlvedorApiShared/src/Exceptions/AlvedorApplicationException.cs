using System;

namespace Alvedor.Api.Shared.Exceptions;

/// <summary>
/// Eine allgemeine Ausnahme der Anwendung
/// </summary>
public class AlvedorApplicationException : Exception
{
    /// <summary>
    /// Carries only a message. There is no overload for an inner exception.
    /// </summary>
    public AlvedorApplicationException(string message)
        : base(message)
    {
    }
}
