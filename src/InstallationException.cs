/*
 * Exception for installation failures, with the standard constructors that take nothing, a
 * message, or a message and an inner exception.
 */
using System;

sealed class InstallationException : Exception
{
    public InstallationException()
    {
    }

    public InstallationException(string? message) : base(message)
    {
    }

    public InstallationException(string? message, Exception? innerException) : base(message, innerException)
    {
    }
}
