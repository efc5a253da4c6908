using System;

/// <summary>
/// An installed framework or runtime component, known by its version, with the target marks that
/// the framework locator sets on it.
/// </summary>
abstract class FrameworkInstall : IFormatterSource
{
    protected FrameworkInstall(Version version)
    {
        Version = version;
    }

    public Version Version { get; }

    public TargetFlags Flags { get; private set; }

    /// <summary>
    /// The framework component that the install provides; the install itself unless a subtype
    /// says otherwise.
    /// </summary>
    public virtual FrameworkInstall Component => this;

    public void SetFlags(TargetFlags flags) => Flags = flags;
}
