using System;

/// <summary>
/// Thrown by the licence client (AuthenticationService) when the server answers so.
/// </summary>
internal sealed class CancelledException : Exception
{
    public CancelledException()
        : base("The licence server did not deauthenticate the licence.")
    {
    }
}
