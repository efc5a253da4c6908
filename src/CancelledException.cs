using System;

/// <summary>
/// Thrown by the license client (AuthenticationService) when the server answers so.
/// </summary>
internal sealed class CancelledException : Exception
{
    public CancelledException()
        : base("The license server did not deauthenticate the license.")
    {
    }
}
