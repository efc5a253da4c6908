using System;

/// <summary>
/// A framework found in the registry by its version alone.
/// </summary>
sealed class VersionedPlatformInfo : SourceBase
{
    public VersionedPlatformInfo(Version version, IPlatformLabeler location)
        : base(version, location)
    {
    }
}
