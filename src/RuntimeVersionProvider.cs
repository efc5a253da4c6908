/*
 * Finds a runtime version once and caches it. Each version source is a list of candidate paths;
 * the first existing file in each gives a version from its product version fields, and the highest
 * of these wins. If no source yields one, the base class version converted by
 * ToNetFrameworkVersion is used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Talrono.FX.Threading;

internal abstract class RuntimeVersionProvider : RuntimeVersionBase
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EvaluateOnce<Version?> m_EazFrameworkVersion;

    public RuntimeVersionProvider(Version requiredEazFrameworkVersion)
        : base(requiredEazFrameworkVersion)
    {
        // EvaluateVersion is handed over as a delegate rather than called here; GetRuntimeVersion
        // reads its result through Value.
        m_EazFrameworkVersion = new(EvaluateVersion);
    }

    public override Version? GetRuntimeVersion() => m_EazFrameworkVersion.Value;

    Version? EvaluateVersion()
    {
        // Max over nullable versions skips nulls and gives null when every source yields none or
        // there are no sources, which selects the fallback below.
        var version =
            GetVersionSources()
            .Select(GetSourceVersion)
            .Max();

        if (version is not null)
            return version;

        return base.GetRuntimeVersion().ToNetFrameworkVersion();
    }

    /// <summary>
    /// Enumerates known version sources.
    /// </summary>
    /// <returns>The enumerable of version sources to enumerate.</returns>
    protected virtual IEnumerable<IEnumerable<string>> GetVersionSources()
    {
        // Overrides can replace this set; the default is a single source whose three candidate
        // names are tried in order.
        return new SingleItemList6<IEnumerable<string>>(
            new ArraySequence<string>(new[]
            {
                "version-source-1",
                "version-source-2",
                "version-source-3"
            }));
    }

    Version? GetSourceVersion(IEnumerable<string> paths)
    {
        // Only the first candidate that resolves to an existing file is read; any later candidates
        // are ignored even if they exist.
        string? path = paths.Select(ResolvePath).FirstOrDefault(File.Exists);
        if (path is null)
            return null;

        FileVersionInfo moduleVersion = FileVersionInfo.GetVersionInfo(path);
        return new Version(
            moduleVersion.ProductMajorPart,
            moduleVersion.ProductMinorPart,
            moduleVersion.ProductBuildPart,
            moduleVersion.ProductPrivatePart);
    }

    string ResolvePath(string path) => ExpandPath(path, default(Architecture?));
}
