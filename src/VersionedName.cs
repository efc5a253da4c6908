using System;

/// <summary>
/// Product installation that forwards all three arguments to the base unchanged.
/// </summary>
internal sealed class VersionedName : ProductInstallation
{
  public VersionedName(string frameworkSecretKey, string name, Version clrVersion)
    : base(frameworkSecretKey, name, clrVersion)
  {
  }
}
