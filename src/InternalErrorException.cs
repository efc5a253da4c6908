using System;

/// <summary>
/// Thrown where the program's own data breaks a rule it relies on (ArchitecturePathResolver
/// without a default entry).
/// </summary>
internal sealed class InternalErrorException : Exception
{
    public InternalErrorException(string message)
        : base(message)
    {
    }
}
