/*
 * Runtime target whose framework name and path resolution both come from a search-path list built
 * from the paths given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

sealed class TargetPlatform : RuntimeTarget
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly SearchPathList m_SearchPaths;

    public TargetPlatform(Version version, string name, Version runtimeVersion, IEnumerable<string> paths)
        : base(version, name, runtimeVersion)
    {
        m_SearchPaths = new SearchPathList(paths);
    }

    public override string GetFrameworkName()
    {
        // The framework name is the list's first path.
        return m_SearchPaths.FirstPath();
    }

    public override string ResolveFor(string? path, Architecture? architecture)
    {
        // The architecture argument is ignored; the result depends only on the path.
        return m_SearchPaths.ResolvePath(path);
    }
}
