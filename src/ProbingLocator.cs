/*
 * Resolves a file against its own search paths first, and falls back to its owner target when the
 * local candidate does not exist.
 */
using Talrono.FX.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

class ProbingLocator : RuntimeTarget
{
    public ProbingLocator(
        Version? version,
        string owner,
        Version? owerVersion,
        IEnumerable<string> files)
        : base(version, owner, owerVersion)
    {
        m_SearchPaths = new SearchPathList(files);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly SearchPathList m_SearchPaths;

    /// <summary>
    /// The first search path serves as the framework name.
    /// </summary>
    public override string GetFrameworkName => m_SearchPaths.FirstPath;

    public override string ResolveFor(string? path, Architecture? architecture)
    {
        string localPath = ResolveLocal(path);
        if (PathPolyfills.Exists(localPath))
            return localPath;

        var owner = Owner;
        if (owner != null)
        {
            string ownerPath = owner.ResolveFor(path, architecture);
            // The owner's path wins if it exists, or if IsInTarget, given ResolveLocal, places the
            // path in that target. Otherwise the local path is returned even when it is missing.
            if (PathPolyfills.Exists(ownerPath) || IsInTarget(path, owner, architecture, ResolveLocal))
                return ownerPath;
        }

        return localPath;
    }

    public override object? Tag => Owner?.Context;

    string ResolveLocal(string? path) => m_SearchPaths.ResolvePath(path);
}
