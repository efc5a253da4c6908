using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Talrono.FX.Math.Intervals;

// The rest of FrameworkLocator (src/FrameworkLocator.cs): which probe runs for which
// framework version.
static partial class FrameworkLocator
{
    /// <summary>
    /// Runs the registry probe of each known framework version that the range holds: 1.0 and 1.1
    /// by their install-root values, 2.0 in each registry view, and the 4.x line through the 4.0
    /// key, whose install is kept when the component it provides lies in the range.
    /// </summary>
    static IEnumerable<FrameworkInstall> ScanIntervals(Interval<Version> range, LocatorOptions options)
    {
        foreach (var version in FrameworkVersions3.GetAllVersions())
        {
            if (!range.Contains(version))
                continue;

            FrameworkInstall? install = null;
            if (version == FrameworkVersions3.GetVersion10() || version == FrameworkVersions3.GetVersion11())
                install = CreateRegistryInstall(version);
            else if (version == FrameworkVersions3.GetVersion20())
                install = CreateArchAwareInstall(version);

            if (install != null)
                yield return install;
        }

        if (range.Overlaps(ValueInterval.Inclusive(FrameworkVersions3.GetVersion40(), null)))
        {
            var install = CreateVersionInstall(FrameworkVersions3.GetVersion40());
            if (install != null && range.Contains(install.Component.Version))
                yield return install;
        }
    }

    /// <summary>
    /// The frameworks recorded under a product's key, in the range, then those of the product it
    /// builds on; a product already seen is skipped.
    /// </summary>
    static IEnumerable<FrameworkInstall> ScanProduct(IArchitectureResolver product, Interval<Version> scanInterval, HashSet<IArchitectureResolver> seenProducts)
    {
        if (!seenProducts.Add(product))
            yield break;

        using (var key = product.OpenKey())
        {
            if (key != null)
            {
                foreach (var (version, create) in ProductProbes)
                {
                    if (scanInterval.Contains(version) && create(product, key) is { } install)
                        yield return install;
                }
            }
        }

        if (product.Parent is { } parent)
        {
            foreach (var install in ScanProduct(parent, scanInterval, seenProducts))
                yield return install;
        }
    }

    /// <summary>
    /// The probes of a product's key with the framework version each one finds.
    /// </summary>
    static readonly (Version Version, Func<IArchitectureResolver, RegistryKey, FrameworkInstall?> Create)[] ProductProbes =
    [
        (FrameworkVersions3.GetVersion35(), CreateStandardInstall),
        (FrameworkVersions3.GetVersion35(), CreateRuntimePackInstall),
        (FrameworkVersions3.GetVersion40(), CreateSdkInstall),
        (FrameworkVersions3.GetVersion45(), CreateCoreInstall),
        (FrameworkVersions3.GetVersion451(), CreateTargetingInstall),
    ];

    /// <summary>
    /// Installs that provide the same framework component count once.
    /// </summary>
    static Version GetDistinctKey(FrameworkInstall install) => install.Component.Version;

    /// <summary>
    /// The value as text; null when it is absent or of another kind.
    /// </summary>
    static string? ReadRegistryString(RegistryKey key, string name) => key.GetValue(name) as string;
}
