/*
 * Returns install-root probes from the Linux catalog or the macOS catalog according to the running
 * OS, and an empty sequence on any other platform.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

static partial class ToolDiscovery
{
    public static IEnumerable<IInstallRoot> GetPlatforms(CommonContext context)
    {
        return GetPlatforms();

        static IEnumerable<IInstallRoot> GetPlatforms()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                return ProbeSet.ProbeCatalog.EnumerateLinuxProbes();

            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                return ProbeSet.OsxProbeCatalog.EnumerateOsxProbes();

            return [];
        }
    }
}
