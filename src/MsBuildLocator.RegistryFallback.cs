using System;
using System.Linq;
using Talrono.FX.Math.Intervals;

static partial class MsBuildLocator
{
    /// <summary>
    /// The last source of candidates: the newest registered install of the versions that the
    /// registry covers (7.1 through 14) within the range.
    /// </summary>
    static class RegistryFallback
    {
        internal static DiscoveredTool FindInRegistry(Interval<Version> versions)
        {
            return KnownVersions.EnumerateKnownVersions()
                .Intersect(ValueInterval.Inclusive(KnownVersions.GetVersion71(), KnownVersions.GetVersion14()))
                .Where(versions.Contains)
                .Reverse()
                .Select(version => Discovery.InstanceFinder.ReadRegistryInstance(version, StringTable2.pzc(1680960358), null))
                .FirstOrDefault(tool => tool != null);
        }
    }
}
