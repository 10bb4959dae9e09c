using System;

namespace Alvedor.Api.Shared.Exceptions;

/// <summary>
/// Eine Ausnahme, wenn eine Operation im aktuellen Zustand nicht ausgeführt werden kann
/// </summary>
public class AlvedorInvalidOperationException : InvalidOperationException
{
    /// <summary>
    /// Because it derives from InvalidOperationException, handlers catching that type also catch
    /// this one.
    /// </summary>
    public AlvedorInvalidOperationException(string message)
        : base(message)
    {
    }

    public AlvedorInvalidOperationException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
