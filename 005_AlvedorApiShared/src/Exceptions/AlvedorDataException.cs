using System;

namespace Alvedor.Api.Shared.Exceptions;

/// <summary>
/// Eine Ausnahme, wenn Daten nicht gefunden, gelesen oder gespeichert werden können
/// </summary>
public class AlvedorDataException : Exception
{
    public AlvedorDataException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Keeps the underlying read or write error as InnerException.
    /// </summary>
    public AlvedorDataException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
