using System;

/// <summary>
/// Thrown by the license client (AuthenticationService) when the server answers so.
/// </summary>
internal sealed class AuthenticationFailedException : Exception
{
    public AuthenticationFailedException()
        : base("The license server refused the license key.")
    {
    }
}
