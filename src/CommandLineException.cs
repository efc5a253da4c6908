using System;

/// <summary>
/// A command line, or a settings file read like one, that does not fit the options defined.
/// </summary>
[Serializable]
internal sealed class CommandLineException : Exception
{
    public CommandLineException(string message)
        : base(message)
    {
    }
}
