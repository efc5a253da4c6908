using System;

/// <summary>
/// Source that passes its version and labeler to the base and keeps one extra association object.
/// </summary>
internal class VersionedObject : SourceBase
{
  private readonly object association;

  public VersionedObject(Version majorMinorVersion, IPlatformLabeler hostFramework, object association)
    : base(majorMinorVersion, hostFramework)
  {
    this.association = association;
  }
}
