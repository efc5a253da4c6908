/*
 * Gathers candidate tool installations in a fixed priority order: a bundled package first, then
 * setup instances, then a registry entry. Everything runs lazily, so no lookup happens until the
 * caller enumerates, and a caller that stops early skips the later sources. Setup instances are
 * read in batches from a COM enumerator. Registry entries are tried under several keys, gated by
 * the major version.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Talrono.FX.Math.Intervals;
using Microsoft.VisualStudio.Setup.Configuration;
using static System.Runtime.InteropServices.RuntimeInformation;

static partial class MsBuildLocator
{
    public static IEnumerable<DiscoveredTool> EnumerateCandidates(LocateOptions options, Interval<Version> versions)
    {
        // Setting the SetupInstancesOnly flag turns off both the bundled-package source and the
        // registry source.
        bool useFallbacks = (options & LocateOptions.SetupInstancesOnly) == 0;

        if (useFallbacks)
        {
            var package = PackageEntry.FindBundled(versions);
            if (package != null)
                yield return package;
        }

        IEnumerable<DiscoveredTool> instances;
        // Setup instances are queried only on Windows. On other platforms this source contributes
        // nothing, while the fallbacks still apply.
        if (IsOSPlatform(OSPlatform.Windows))
            instances = Discovery.InstanceFinder.FindInstances(versions, options);
        else
            instances = Array.Empty<DiscoveredTool>();

        foreach (var instance in instances)
            yield return instance;

        if (useFallbacks)
        {
            var fallback = RegistryFallback.FindInRegistry(versions);
            if (fallback != null)
                yield return fallback;
        }
    }

    static partial class Discovery
    {
        public static partial class InstanceFinder
        {
            static IEnumerable<ISetupInstance2> EnumerateSetupInstances(ISetupConfiguration configuration)
            {
                var instances = configuration.EnumInstances();
                // A single eight-slot buffer is reused for every batch. Each item is yielded
                // before the next Next call overwrites the buffer.
                var buffer = new ISetupInstance2[8];
                int fetched;
                do
                {
                    // A batch shorter than eight ends the loop. When the total is an exact
                    // multiple of eight, one extra call returns zero and stops it.
                    instances.Next(8, buffer, out fetched);
                    for (int i = 0; i < fetched; i++)
                        yield return buffer[i];
                }
                while (fetched >= 8);
            }

            static IEnumerable<DiscoveredTool> EnumerateRegistryInstances(Version version)
            {
                {
                    var tool = ReadRegistryInstance(version, StringTable2.pzc(1680960358), null);
                    if (tool != null) yield return tool;
                }

                int major = version.Major;
                // The first key is read for every version. Versions below 8 stop here, and higher
                // thresholds below add further keys.
                if (major < 8)
                    yield break;

                {
                    var tool = ReadRegistryInstance(version, StringTable2.pzc(1680960147), StringTable2.pzc(1680960130));
                    if (tool != null) yield return tool;
                }
                {
                    var tool = ReadRegistryInstance(version, StringTable2.pzc(1680960222), StringTable2.pzc(1680960206));
                    if (tool != null) yield return tool;
                }
                {
                    var tool = ReadRegistryInstance(version, StringTable2.pzc(1680960027), StringTable2.pzc(1680960011));
                    if (tool != null) yield return tool;
                }
                {
                    var tool = ReadRegistryInstance(version, StringTable2.pzc(1680960068), StringTable2.pzc(1680960115));
                    if (tool != null) yield return tool;
                }
                {
                    var tool = ReadRegistryInstance(version, StringTable2.pzc(1680958850), StringTable2.pzc(1680958897));
                    if (tool != null) yield return tool;
                }

                // Example: a major version of 9 reads the first six keys and then stops here.
                if (major < 10)
                    yield break;

                {
                    var tool = ReadRegistryInstance(version, StringTable2.pzc(1680958925), StringTable2.pzc(1680958972));
                    if (tool != null) yield return tool;
                }

                // Only major versions 11 and above reach the last two keys.
                if (major < 11)
                    yield break;

                {
                    var tool = ReadRegistryInstance(version, StringTable2.pzc(1680958770), StringTable2.pzc(1680958754));
                    if (tool != null) yield return tool;
                }
                {
                    var tool = ReadRegistryInstance(version, StringTable2.pzc(1680958845), StringTable2.pzc(1680958826));
                    if (tool != null) yield return tool;
                }
            }
        }
    }
}
