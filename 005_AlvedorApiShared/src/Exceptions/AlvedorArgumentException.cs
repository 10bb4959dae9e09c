/*
 * Argument exception for the API that adds no members to ArgumentException; each constructor only
 * forwards to the matching base constructor, so callers can catch these errors apart from
 * framework ones.
 */
using System;

namespace Alvedor.Api.Shared.Exceptions;

/// <summary>
/// Eine Ausnahme, wenn übergebene Parameter nicht den Erwartungen entsprechen
/// </summary>
public class AlvedorArgumentException : ArgumentException
{ 
    public AlvedorArgumentException()
    {
    }

    public AlvedorArgumentException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// ArgumentException keeps paramName in ParamName and adds it to Message.
    /// </summary>
    public AlvedorArgumentException(string message, string paramName)
        : base(message, paramName)
    {
    }

    public AlvedorArgumentException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    public AlvedorArgumentException(string message, string paramName, Exception innerException)
        : base(message, paramName, innerException)
    {
    }
}
