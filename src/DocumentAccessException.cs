using System;

/// <summary>
/// Thrown by the license client (AuthenticationService) when the server answers so.
/// </summary>
internal sealed class DocumentAccessException : Exception
{
    public DocumentAccessException()
        : base("The license server refused access to the license.")
    {
    }
}
