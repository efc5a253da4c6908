/*
 * Finds installed runtimes that suit a target for a given set of framework versions, in two ways.
 * EnumerateByVersionIntervals merges one version range per requested framework, queries
 * RuntimeInstallCatalog with that combined interval, and filters the result against the frameworks
 * again. EnumerateFrameworkTargets instead reads the host's major, minor and profile, calls the
 * matching FindRuntime helper for each requested framework, then repeats the search on the parent
 * target. The visited set keeps the walk up the parent chain from revisiting a target.
 */
using System;
using System.Collections.Generic;
using Talrono.FX.Math.Intervals;

static partial class PlatformVersionSources
{
    static IEnumerable<RuntimeVersionBase> EnumerateByVersionIntervals(ICollection<Version> frameworks, TargetBase target)
    {
        // Starting empty means that when none of the listed frameworks is requested, the catalog
        // is queried with an empty interval.
        var interval = ValueInterval.Empty<Version>();

        // Each requested framework adds its own range through Union; 3.0 adds only the single
        // version from GetVersionA, and 4.5 and 4.5.1 each add a range whose two ends are the same
        // version.
        if (frameworks.Contains(FrameworkVersions3.GetVersion30()))
            interval = interval.Union(ValueInterval.Degenerate(VersionHelpers.GetVersionA()));
        if (frameworks.Contains(FrameworkVersions3.GetVersion35()))
            interval = interval.Union(ValueInterval.Inclusive(VersionHelpers.GetVersionA(), VersionHelpers.GetVersionD()));
        if (frameworks.Contains(FrameworkVersions3.GetVersion40()))
            interval = interval.Union(ValueInterval.Inclusive(VersionHelpers.GetVersionB(), VersionHelpers.GetVersionC()));
        if (frameworks.Contains(FrameworkVersions3.GetVersion45()))
            interval = interval.Union(ValueInterval.Inclusive(VersionHelpers.GetVersionD(), VersionHelpers.GetVersionD()));
        if (frameworks.Contains(FrameworkVersions3.GetVersion451()))
            interval = interval.Union(ValueInterval.Inclusive(VersionHelpers.GetVersionE(), VersionHelpers.GetVersionE()));

        // The search uses the target's scan flags plus MatchInterval, and its results are filtered
        // against the requested frameworks once more.
        var runtimes = FilterByFrameworks(
            RuntimeInstallCatalog.FindRuntimes(interval, GetScanFlags(target) | ScanFlags.MatchInterval),
            frameworks);

        // As an iterator, the method runs no query until the sequence is first enumerated.
        foreach (var runtime in runtimes)
            yield return runtime;
    }

    static IEnumerable<RuntimeVersionBase> EnumerateFrameworkTargets(RuntimeInstallCatalog catalog, TargetBase target, ICollection<Version> frameworks, HashSet<TargetBase> visited)
    {
        // Only the host's major, minor and profile pick the helpers; build and revision parts are
        // ignored.
        var host = target.GetHost();
        var version = host.GetVersion();
        int major = version.Major;
        int minor = version.Minor;
        string profile = host.GetProfile();

        // A major other than 6, 7 or 8, or a minor with no branch, yields nothing here but still
        // goes on to the parent.
        switch (major)
        {
            case 6:
                if (minor == 0)
                {
                    // Profiles are compared with ==, which is ordinal and case-sensitive, so a
                    // profile with different casing matches no branch.
                    if (profile == StringTable4.GetString(-661658063))
                    {
                        if (frameworks.Contains(FrameworkVersions3.GetVersion30()))
                        {
                            var runtime = FindRuntime30(catalog, target);
                            if (runtime != null)
                                yield return runtime;
                        }
                    }
                    else if (profile == StringTable4.GetString(-661657876))
                    {
                        if (frameworks.Contains(FrameworkVersions3.GetVersion35()))
                        {
                            var runtime = FindRuntime35A(catalog, target);
                            if (runtime != null)
                                yield return runtime;
                        }
                    }
                }
                break;

            // Under 7.0 the second profile can yield both a 3.5 and a 4.0 runtime, each only when
            // its framework is requested and its helper returns non-null.
            case 7:
                if (minor == 0)
                {
                    if (profile == StringTable4.GetString(-661658063))
                    {
                        if (frameworks.Contains(FrameworkVersions3.GetVersion35()))
                        {
                            var runtime = FindRuntime35B(catalog, target);
                            if (runtime != null)
                                yield return runtime;
                        }
                    }
                    else if (profile == StringTable4.GetString(-661657876))
                    {
                        if (frameworks.Contains(FrameworkVersions3.GetVersion35()))
                        {
                            var runtime = FindRuntime35C(catalog, target);
                            if (runtime != null)
                                yield return runtime;
                        }
                        if (frameworks.Contains(FrameworkVersions3.GetVersion40()))
                        {
                            var runtime = FindRuntime40(catalog, target);
                            if (runtime != null)
                                yield return runtime;
                        }
                    }
                }
                else if (minor == 1)
                {
                    // 7.1 handles only the profile tested first under 6.0 and 7.0; its 3.5 helper
                    // is its own, while FindRuntime40 is shared with 7.0.
                    if (profile == StringTable4.GetString(-661658063))
                    {
                        if (frameworks.Contains(FrameworkVersions3.GetVersion35()))
                        {
                            var runtime = FindRuntime35D(catalog, target);
                            if (runtime != null)
                                yield return runtime;
                        }
                        if (frameworks.Contains(FrameworkVersions3.GetVersion40()))
                        {
                            var runtime = FindRuntime40(catalog, target);
                            if (runtime != null)
                                yield return runtime;
                        }
                    }
                }
                break;

            // Both 8.x branches test only the second profile string, and 8.0 reuses FindRuntime35C
            // from 7.0.
            case 8:
                if (minor == 0)
                {
                    if (profile == StringTable4.GetString(-661657876))
                    {
                        if (frameworks.Contains(FrameworkVersions3.GetVersion35()))
                        {
                            var runtime = FindRuntime35C(catalog, target);
                            if (runtime != null)
                                yield return runtime;
                        }
                        if (frameworks.Contains(FrameworkVersions3.GetVersion45()))
                        {
                            var runtime = FindRuntime45(catalog, target);
                            if (runtime != null)
                                yield return runtime;
                        }
                    }
                }
                else if (minor == 1)
                {
                    if (profile == StringTable4.GetString(-661657876))
                    {
                        if (frameworks.Contains(FrameworkVersions3.GetVersion451()))
                        {
                            var runtime = FindRuntime451(catalog, target);
                            if (runtime != null)
                                yield return runtime;
                        }
                    }
                }
                break;
        }

        // visited.Add returns false for a target already seen, so the walk ends at a repeated
        // parent instead of looping.
        var parent = target.Parent;
        if (parent != null && visited.Add(parent))
        {
            // One nested iterator runs per ancestor, so each parent's runtimes come after those of
            // its child.
            foreach (var runtime in EnumerateFrameworkTargets(catalog, parent, frameworks, visited))
                yield return runtime;
        }
    }
}
