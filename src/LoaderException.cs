using System;

/// <summary>
/// The base of the errors raised while loading metadata.
/// </summary>
internal abstract class LoaderException : Exception
{
    protected LoaderException()
    {
    }

    protected LoaderException(string message)
        : base(message)
    {
    }

    protected LoaderException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
