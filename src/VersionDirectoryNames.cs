/*
 * Builds a directory name from a fixed prefix, the version's moniker and a suffix chosen by major
 * version, joined with a table separator after null or empty parts are dropped.
 */
using System;
using System.Linq;

static class VersionDirectoryNames
{
    /// <summary>
    /// Gets a directory name for the specified version.
    /// </summary>
    public static string GetVersionDirectory(Version? version)
    {
        // A null version or a major of 3 and up picks the first suffix; majors below 3 pick the
        // other.
        return string.Join(
            StringTable4.GetString(-662443683),
            new string?[]
            {
                StringTable4.GetString(-661655471),
                KnownVersions.GetMoniker(version),
                version == null || version.Major >= 3 ? StringTable4.GetString(-661655522) : StringTable4.GetString(-661655427),
            }
            .Where(static x => !string.IsNullOrEmpty(x)));
    }
}
