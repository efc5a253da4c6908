using System;

/// <summary>
/// Thrown by the licence client (AuthenticationService) when the server answers so.
/// </summary>
internal sealed class AuthenticationFailedException : Exception
{
    public AuthenticationFailedException()
        : base("The licence server refused the licence key.")
    {
    }
}
