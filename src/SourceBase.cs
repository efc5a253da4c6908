using System;

/// <summary>
/// A found framework of a known version together with where it lies.
/// </summary>
abstract class SourceBase : FrameworkInstall
{
    protected SourceBase(Version version, IPlatformLabeler location)
        : base(version)
    {
        Location = location;
    }

    public IPlatformLabeler Location { get; }
}
