using System;

namespace Alvedor.Api.Shared.Exceptions;

/// <summary>
/// Eine Ausnahme, wenn der Zustand der Daten der Anfrage widerspricht
/// </summary>
public class AlvedorConflictException : Exception
{
    public AlvedorConflictException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Keeps the triggering exception as InnerException for logging.
    /// </summary>
    public AlvedorConflictException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
