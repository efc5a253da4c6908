using System;

/// <summary>
/// Thrown by the metadata reader when a file is not a well-formed .NET image.
/// </summary>
sealed class MetadataFormatException : BadImageFormatException
{
    public MetadataFormatException(string message) : base(message)
    {
    }
}
