using System;
using System.Collections.Generic;

/// <summary>
/// A catalog of reference libraries for one runtime: the runtime version, its CLR version text,
/// the version of the references and the reference library names.
/// </summary>
internal abstract class SourceCatalog
{
    protected SourceCatalog(Version runtimeVersion, string clrVersion, Version referenceVersion, IEnumerable<string> referenceLibraries)
    {
        RuntimeVersion = runtimeVersion;
        ClrVersion = clrVersion;
        ReferenceVersion = referenceVersion;
        ReferenceLibraries = referenceLibraries;
    }

    public Version RuntimeVersion { get; }

    public string ClrVersion { get; }

    public Version ReferenceVersion { get; }

    public IEnumerable<string> ReferenceLibraries { get; }
}
