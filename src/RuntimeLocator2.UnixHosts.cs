/*
 * Lists fixed host locations on macOS and Linux, keeping each path only when
 * ArchitectureCaches.ContainsHost accepts it. On macOS two fixed paths are checked, and the second
 * is tagged X64. Linux checks a fixed path, then a path under the user's profile, then version
 * directories for the 6.0 release. Only the Linux version-directory search uses the requested
 * version interval; the macOS method ignores it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Talrono.FX.Math.Intervals;

static partial class RuntimeLocator2
{
    static partial class Placeholders
    {
        public static class MacOsLocator
        {
            /// <summary>
            /// Enumerates potential host paths on macOS platform.
            /// </summary>
            public static IEnumerable<PlatformTarget2> EnumerateHosts(Interval<Version> versions)
            {
                string path = StringTable4.GetString(-661663245);
                if (ArchitectureCaches.ContainsHost(path))
                    yield return new PlatformTarget2(path, null);

                path = StringTable4.GetString(-661663331);
                if (ArchitectureCaches.ContainsHost(path))
                    yield return new PlatformTarget2(path, Architecture.X64);
            }
        }

        public static class LinuxLocator
        {
            /// <summary>
            /// Enumerates host paths on Unix platforms.
            /// </summary>
            public static IEnumerable<PlatformTarget2> EnumerateHosts(Interval<Version> versions)
            {
                string path = StringTable4.GetString(-661663271);
                if (ArchitectureCaches.ContainsHost(path))
                    yield return new PlatformTarget2(path, null);

                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), StringTable4.GetString(-661663263));
                if (ArchitectureCaches.ContainsHost(path))
                    yield return new PlatformTarget2(path, null);

                foreach (var host in EnumerateVersionDirectories(FrameworkVersions.GetRelease6_0()))
                    yield return host;

                IEnumerable<PlatformTarget2> EnumerateVersionDirectories(Version version)
                {
                    // The range runs from the given version to the next major version; for 6.0 it
                    // is 6.0 to 7.0.
                    var range = ValueInterval.Create(version, new Version(version.Major + 1, 0));
                    // When the caller's interval does not overlap that range, the directory scan
                    // is skipped entirely.
                    if (!versions.Overlaps(range))
                        yield break;

                    string root = StringTable4.GetString(-661663443);
                    // Checking existence first avoids the exception Directory.EnumerateDirectories
                    // throws for a missing root.
                    if (!Directory.Exists(root))
                        yield break;

                    // The major version is substituted twice into the search pattern, so only
                    // directories matching that major are listed.
                    foreach (string directory in Directory.EnumerateDirectories(root, string.Format(StringTable4.GetString(-661663433), version.Major, version.Major)))
                    {
                        if (ArchitectureCaches.ContainsHost(directory))
                            yield return new PlatformTarget2(directory, null);
                    }
                }
            }
        }
    }
}
