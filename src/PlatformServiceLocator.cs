/*
 * Exposes one shared IStateSetter held in a static field. Instance throws
 * PlatformNotSupportedException when none is available.
 */
using System;

static partial class PlatformServiceLocator
{
    public static IStateSetter? GetInstance() => LazyInstanceHolder.GetInstance();

    public static IStateSetter Instance => GetInstance() ?? throw new PlatformNotSupportedException();

    static partial class LazyInstanceHolder
    {
        static readonly IStateSetter? s_Instance = CreateInstance();
    }
}
