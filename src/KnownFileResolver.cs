/*
 * Resolves relative paths, preferring a runtime-version-specific variant when the path passes one
 * of a fixed set of known names. ResolveFor inserts the running runtime's version at the matched
 * position and resolves that through the base class. It falls back to the base resolution of the
 * unchanged path when no name matches or when the versioned file does not exist.
 */
using Talrono.FX.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

sealed class KnownFileResolver : RuntimeIdentifierBase
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    static readonly IEnumerable<string> m_KnownNames = new ReadOnlyArrayWrapper2<string>(new[]
    {
        StringTable4.GetString(-662447780),
        StringTable4.GetString(-661660055),
        StringTable4.GetString(-661660136),
        StringTable4.GetString(-662438045),
        StringTable4.GetString(-661658672),
        StringTable4.GetString(-661658642),
        StringTable4.GetString(-661660127),
        StringTable4.GetString(-661657638),
        StringTable4.GetString(-661981424),
        StringTable4.GetString(-662418731),
        StringTable4.GetString(-661660105),
        StringTable4.GetString(-661659941),
    });

    public override string ResolveFor(string? path, Architecture? architecture)
    {
        // Null, empty and rooted paths skip the versioned lookup and go straight to the base
        // resolution.
        if (!string.IsNullOrEmpty(path) && !System.IO.Path.IsPathRooted(path))
        {
            Index? index = PathHelpers.FindSeparatorIndex(m_KnownNames, path);
            if (index.HasValue)
            {
                // Environment.Version is the version of the runtime executing the code, so the
                // inserted segment follows whichever runtime runs the program.
                string resolvedPath = base.ResolveFor(FileSystem.InsertSubpath(path, index.Value, Environment.Version.ToString()), architecture);
                if (PathPolyfills.Exists(resolvedPath))
                    return resolvedPath;
            }
        }

        return base.ResolveFor(path, architecture);
    }
}
