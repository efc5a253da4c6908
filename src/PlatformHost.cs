/*
 * Exposes one shared PlatformHost, created by the nested holder's static field initializer.
 */
using System.Runtime.Versioning;

sealed class PlatformHost : DefaultProvider
{
    public sealed class InstanceHolder
    {
        public static readonly PlatformHost Instance = new PlatformHost( );
    }
}
