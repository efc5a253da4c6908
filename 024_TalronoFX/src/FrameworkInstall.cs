using System;

/// <summary>
/// An installed framework or runtime component, known by its version.
/// </summary>
abstract class FrameworkInstall
{
    protected FrameworkInstall(Version version)
    {
        Version = version;
    }

    public Version Version { get; }
}
