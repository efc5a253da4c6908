using System;

/// <summary>
/// Thrown where no suitable target can be chosen (ArchitectureMap without a default architecture,
/// RegistryKeyLocator without its key).
/// </summary>
internal sealed class TargetException : Exception
{
    public TargetException(string message)
        : base(message)
    {
    }
}
