using System;

/// <summary>
/// What was found on the machine can't be used: no architecture of a runtime suits this process.
/// </summary>
sealed class DetectionException : Exception
{
    public DetectionException(string message)
        : base(message)
    {
    }
}
