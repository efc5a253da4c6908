using System;

/// <summary>
/// Thrown by the licence client (AuthenticationService) when the server answers so.
/// </summary>
internal sealed class DocumentAccessException : Exception
{
    public DocumentAccessException()
        : base("The licence server refused access to the licence.")
    {
    }
}
