/*
 * Finds installed build toolchains for a range of runtime versions. SelectInstances widens an
 * inclusive upper bound, gathers candidates and keeps the first one for each path identity. Unless
 * runnable tools are requested, it then sorts them by capability, runtime version, kind, priority
 * and toolchain version. The framework finder collects setup-API instances for 15 and later and
 * registry instances for 7.1 through 14, inferring each product kind from the installed components
 * a registry key lists. A native import supplies the setup configuration as a fallback.
 */
using Talrono.FX.IO;
using Talrono.FX.Math.Intervals;
using Microsoft.VisualStudio.Setup.Configuration;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

static partial class MsBuildLocator
{
    #region .NET

    /// <summary>
    /// Finds installed .NET toolchains.
    /// </summary>
    /// <param name="runtimeVersionRange">The runtime version range to return the toolchains for.</param>
    /// <param name="capabilityFlags">Expected toolchain capability flags.</param>
    /// <returns>.NET toolchains that match specifified  <paramref name="runtimeVersionRange"/>.</returns>
    public static IEnumerable<DiscoveredTool> SelectInstances(
        ValueInterval<Version> runtimeVersionRange,
        LocateOptions capabilityFlags)
    {
        // An empty range returns no tools without searching.
        if (runtimeVersionRange.IsEmpty)
            return [];

        // ExtendUpperBound lets an inclusive bound such as 16.0 admit every 16.x release, because
        // it becomes below 17.0.
        var r = SelectDistinctInstances((Interval<Version>)KnownVersions.ExtendUpperBound(runtimeVersionRange), capabilityFlags);

        // With CanRun set, the grouped order is returned as it is; otherwise the results are
        // sorted.
        if ((capabilityFlags & LocateOptions.CanRun) == 0)
        {
            // ToSortDirection places tools that can run immediately first (-1), then those with
            // neither flag (0), then those that can run eventually (1); within each group the
            // newest runtime comes first.
            var ordered = r
                .OrderBy(x => ToSortDirection(x.Capability))
                .ThenByDescending(x => x.RuntimeVersion);

            // Tool kind becomes a sort key only when AnyKind is not requested.
            if ((capabilityFlags & LocateOptions.AnyKind) == 0)
                ordered = ordered.ThenBy(x => (int)x.ToolKind);

            // Remaining ties are broken by design-tool priority, lower first, then by the newest
            // toolchain version.
            r = ordered
                .ThenBy(x => x.GetDesignToolPriority())
                .ThenByDescending(x => x.ToolchainVersion);
        }

        return r;
    }

    static IEnumerable<DiscoveredTool> SelectDistinctInstances(Interval<Version> runtimeVersionRange, LocateOptions capabilityFlags)
    {
        // Tools sharing a path identity under the file system's path comparer collapse to the
        // first one enumerated, so a toolchain reached by two routes appears once.
        return EnumerateCandidates(capabilityFlags, runtimeVersionRange)
            .GroupBy(x => x.PathIdentity, Talrono.FX.IO.FileSystem.PathEquivalenceComparer)
            .Select(x => x.First());
    }

    internal static int ToSortDirection(Feature capability)
    {
        // CanRunImmediately is checked first, so a tool with both flags counts as immediate.
        if (capability.HasFlag(Feature.CanRunImmediately))
            return -1;
        if (capability.HasFlag(Feature.CanRunEventually))
            return 1;
        return 0;
    }

    #endregion

    #region Dispatch

    /// <summary>
    /// Ranks seven product kinds from the string table 1 to 7; any other kind ranks last at
    /// int.MaxValue.
    /// </summary>
    internal static int GetProductOrder(ProductInfo tool)
    {
        var kind = tool.ProductKind;

        if (kind == StringTable2.GetString(1680958542))
            return 1;
        if (kind == StringTable2.GetString(1680959445))
            return 2;
        if (kind == StringTable2.GetString(1680959466))
            return 3;
        if (kind == StringTable2.GetString(1680959355))
            return 4;
        if (kind == StringTable2.GetString(1680959217))
            return 5;
        if (kind == StringTable2.GetString(1680959029))
            return 6;
        if (kind == StringTable2.GetString(1680959095))
            return 7;
        return int.MaxValue;
    }

    /// <summary>
    /// A single tool is returned as it is; any other count is wrapped in a VersionSorter over the
    /// whole list.
    /// </summary>
    internal static DiscoveredTool Combine(string? key, IEnumerable<DiscoveredTool> tools)
    {
        var toolList = tools.ToList();
        if (toolList.Count == 1)
            return toolList[0];
        return new VersionSorter(toolList);
    }

    #endregion

    #region .NET Framework

    private static partial class Discovery
    {
        public static partial class InstanceFinder
        {
            public static IEnumerable<DiscoveredTool> FindInstances(
                Interval<Version> v,
                LocateOptions flags)
            {
                // The setup configuration is obtained right away, but registry keys are read only
                // when the result is enumerated, through SelectMany.
                var r = Enumerable.Empty<DiscoveredTool>();

                // The setup API is queried only when the range overlaps versions from 15.0 upward.
                if (v.Overlaps(ValueInterval.Inclusive(KnownVersions.GetVersion15(), (Version?)null)))
                {
                    ISetupConfiguration? configuration;
                    // Any failure to obtain the configuration leaves the setup source out instead
                    // of failing the whole search.
                    try
                    {
                        configuration = GetSetupConfiguration(flags);
                    }
                    catch
                    {
                        configuration = null;
                    }

                    if (configuration is not null)
                    {
                        // Each instance's installation version is parsed with Version.Parse and
                        // kept only if it lies in the requested range.
                        r = r.Concat(EnumerateSetupInstances(configuration)
                            .Select(x => (Instance: x, Version: Version.Parse(x.GetInstallationVersion())))
                            .Where(x => v.Contains(x.Version))
                            .Select(x => new VisualStudioInstallation(x.Instance, x.Version)));
                    }
                }

                // Registry lookups cover only the known versions from 7.1 through 14 that fall in
                // the requested range.
                var sdkRange = v.Intersect(ValueInterval.Inclusive(KnownVersions.GetVersion71(), KnownVersions.GetVersion14()));
                if (!sdkRange.IsEmpty)
                {
                    r = r.Concat(KnownVersions.EnumerateKnownVersions()
                        .Intersect(sdkRange)
                        .SelectMany(x => EnumerateRegistryInstances(x)));
                }

                return r;
            }

            static ISetupConfiguration? GetSetupConfiguration(LocateOptions flags)
            {
                try
                {
                    // Creates the configuration from a COM class ID in the string table; the
                    // native fallback runs only for one specific COM error code with
                    // AllowNativeSetup set, and any other exception propagates.
                    var clsid = new Guid(StringTable2.GetString(1680958629));
                    var type = Type.GetTypeFromCLSID(clsid)!;
                    return (SetupConfiguration)Activator.CreateInstance(type)!;
                }
                catch (COMException ex) when (ex.HResult == unchecked((int)0x80040154) && (flags & LocateOptions.AllowNativeSetup) != 0)
                {
                    // Registration via ISetupConfiguration is not available.
                    // We need to process registration via SetupConfiguration primitives.
                    var hr = NativeSetup.GetSetupConfiguration(out var configuration, 0);
                    // A negative HRESULT signals failure, so it is raised as a COMException
                    // carrying that code.
                    if (hr < 0)
                        throw new COMException(StringTable2.GetString(1680958666), hr);
                    return configuration;
                }
            }

            internal static DiscoveredTool? ReadRegistryInstance(Version v, string subKeyName, string? productKind)
            {
                // Opens the 32-bit view of the local machine hive and the key named by
                // major.minor, such as 14.0; a missing key or build tools directory yields null.
                using var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

                var keyName = Path.Combine(StringTable2.GetString(1680958473), subKeyName, v.ToString(2));

                using var subKey = key.OpenSubKey(keyName);
                if (subKey is null)
                    return null;

                var buildToolsPath = subKey.GetValue(StringTable2.GetString(1680958496)) as string;
                if (!Directory.Exists(buildToolsPath))
                    return null;

                if (productKind is null)
                {
                    // Without a given kind, the kind is inferred from the first installed
                    // component found, in a fixed order. Version 14 and later count as full
                    // products, and some components map to other kinds from 10 on. If none is
                    // found, productKind stays null.
                    var isFullProduct = v.Major >= 14;

                    if (isFullProduct && HasInstallDirectory(subKey, StringTable2.GetString(1680958559)))
                    {
                        productKind = StringTable2.GetString(1680958542);
                    }
                    else if (HasInstallDirectory(subKey, StringTable2.GetString(1680959390)))
                    {
                        if (isFullProduct)
                        {
                            productKind = StringTable2.GetString(1680958542);
                        }
                        else if (v.Major >= 10)
                        {
                            productKind = StringTable2.GetString(1680959363);
                        }
                        else
                        {
                            productKind = StringTable2.GetString(1680959445);
                        }
                    }
                    else if (HasInstallDirectory(subKey, StringTable2.GetString(1680959461)))
                    {
                        productKind = StringTable2.GetString(1680959466);
                    }
                    else if (HasInstallDirectory(subKey, StringTable2.GetString(1680959267)))
                    {
                        if (v.Major >= 10)
                        {
                            productKind = StringTable2.GetString(1680959272);
                        }
                        else
                        {
                            productKind = StringTable2.GetString(1680959355);
                        }
                    }
                    else if (HasInstallDirectory(subKey, StringTable2.GetString(1680959157)))
                    {
                        productKind = StringTable2.GetString(1680959162);
                    }
                    else if (HasInstallDirectory(subKey, StringTable2.GetString(1680959179)))
                    {
                        productKind = StringTable2.GetString(1680959217);
                    }
                    else if (HasInstallDirectory(subKey, StringTable2.GetString(1680958991)))
                    {
                        productKind = StringTable2.GetString(1680959029);
                    }
                    else if (isFullProduct && HasInstallDirectory(subKey, StringTable2.GetString(1680959047)))
                    {
                        productKind = StringTable2.GetString(1680959095);
                    }
                }

                // The directory two levels above the build tools path, after trimming a trailing
                // separator, becomes the tool's root; for example, A\B\C\ gives A. A path with no
                // such parent skips the key.
                var parentPath = Path.GetDirectoryName(Path.GetDirectoryName(PathPolyfills.TrimEndingDirectorySeparator(buildToolsPath)));
                if (string.IsNullOrEmpty(parentPath))
                    return null;

                var tool = new VersionedName(productKind, parentPath, v);
                // The tool records the 32-bit registry key it came from as its availability
                // reference.
                tool.SetAvailability(new RegistryKeyReference(tool, RegistryView.Registry32, keyName));
                return tool;
            }

            /// <summary>
            /// A component counts as installed only if its subkey exists and its directory value is
            /// a string naming an existing directory.
            /// </summary>
            internal static bool HasInstallDirectory(RegistryKey key, string productKind)
            {
                using var k = key.OpenSubKey(StringTable2.GetString(1680957848) + productKind);
                if (k is null)
                    return false;

                if (!Directory.Exists(k.GetValue(StringTable2.GetString(1680957832)) as string))
                    return false;

                return true;
            }

            internal static class NativeSetup
            {
                /// <summary>
                /// Native export used as the fallback; the reserved argument is passed as 0.
                /// </summary>
                [DllImport("Microsoft.VisualStudio.Setup.Configuration.Native.dll", EntryPoint = "GetSetupConfiguration", ExactSpelling = true)]
                public static extern int GetSetupConfiguration(
                    [MarshalAs(UnmanagedType.Interface)] out ISetupConfiguration configuration,
                    nint reserved);
            }
        }
    }

    #endregion
}
