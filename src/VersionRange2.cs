using System;
using System.Collections.Generic;

/// <summary>
/// Source catalog that passes its runtime version, CLR version string, reference version and
/// library names to the base unchanged.
/// </summary>
internal sealed class VersionRange2 : SourceCatalog
{
  public VersionRange2(Version runtimeVersion, string clrVersion, Version referenceVersion, IEnumerable<string> clrReferenceLibraries)
    : base(runtimeVersion, clrVersion, referenceVersion, clrReferenceLibraries)
  {
  }
}
