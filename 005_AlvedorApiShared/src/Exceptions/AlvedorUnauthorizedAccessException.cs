/*
 * Base for access-denied errors; a subclass may set Messagetext, which then replaces the base
 * message.
 */
using System;

namespace Alvedor.Api.Shared.Exceptions;

public class AlvedorUnauthorizedAccessException : UnauthorizedAccessException
{
    private protected AlvedorUnauthorizedAccessException()
    {
    }

    public AlvedorUnauthorizedAccessException(string message) : base(message)
    {
    }

    protected string Messagetext;

    public override string Message => Messagetext ?? base.Message;
}
