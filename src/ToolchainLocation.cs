/*
 * Holds two located-toolchain types. ToolchainLocation wraps a fixed directory and rewrites
 * relative paths under one known subdirectory before combining them with that directory. It also
 * lazily computes its value as the first installation source found from Release150 onward with
 * AnyEdition. EnvironmentInstallation builds an installation from three environment variables: a
 * path; a version that must parse and lie within the caller's compatible interval; and an optional
 * architecture tag mapped to a subdirectory name. Its root is the directory two levels above the
 * given path.
 */
using Talrono.FX.IO;
using Talrono.FX.Math.Intervals;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

sealed class ToolchainLocation : DeferredValueBase
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly DirectoryLocation m_Location;

    public ToolchainLocation(string path, Version version, Version referenceVersion) :
        base(version, StringTable4.GetString(-661659157), referenceVersion)
    {
        m_Location = new DirectoryLocation(path);
    }

    public override string GetFrameworkName => m_Location.Path;

    public override string ResolveFor(string? path, Architecture? architecture)
    {
        // Handle the path if it starts with a known subdirectory.
        if (path is not null && !System.IO.Path.IsPathRooted(path) && FileSystem.PathStartsWith(path, StringTable4.GetString(-661652694)))
        {
            path = FileSystem.InsertSubpath(path, 1, StringTable4.GetString(-662081584));
        }

        // Paths that don't meet the rule above, including null and rooted ones, reach CombineWith
        // unchanged along with the requested architecture.
        return m_Location.CombineWith(path, architecture);
    }

    protected override object? CreateValue()
    {
        // Ordering stays on and AnyEdition drops the secondary key, so this takes the best-ranked
        // source by the remaining keys; FirstOrDefault yields null when nothing matches.
        return InstallationQuery.EnumerateAll(ValueInterval.Inclusive<Version>(WindowsVersions.Release150(), null), BitFlags2.AnyEdition).FirstOrDefault();
    }
}

sealed class EnvironmentInstallation : LocatedAssembly
{
    EnvironmentInstallation(string path, string? archDir, Version version) :
        base(path, archDir, version)
    {
        // Installations taken from the environment are marked PathSet.Primary, which GetFlagsRank
        // maps to -1.
        SetBaseLocator(PathSet.Primary);
    }

    public static EnvironmentInstallation? FromEnvironment(Interval<Version> wdkCompatibility)
    {
        string? path = Environment.GetEnvironmentVariable("EVSATIANET_WDK_PATH");
        if (string.IsNullOrEmpty(path))
            return null;

        string? versionString = Environment.GetEnvironmentVariable("EVSATIANET_WDK_VERSION");
        // TryParse fails on a null or malformed string, so a missing version variable also yields
        // null.
        if (!Version.TryParse(versionString, out Version? version))
            return null;

        // Validate the version.
        if (!wdkCompatibility.Contains(version))
            return null;

        // Check if the directory exists.
        if (!Directory.Exists(path))
            return null;

        // The architecture variable is optional; when it is absent or empty, archDir stays null.
        string? wdkArchitecture = Environment.GetEnvironmentVariable("EVSATIANET_WDK_ARCH");

        string? archDir = null;
        if (!string.IsNullOrEmpty(wdkArchitecture))
        {
            if (wdkArchitecture.StartsWith("win", StringComparison.Ordinal))
            {
                // For a win tag, only the number after the prefix is read. win7 maps to 7.1.0, and
                // any other number, such as win10, leaves archDir null.
                var match = System.Text.RegularExpressions.Regex.Match(
                    wdkArchitecture,
                    "win(?<Version>\\d+)",
                    System.Text.RegularExpressions.RegexOptions.CultureInvariant | System.Text.RegularExpressions.RegexOptions.ExplicitCapture);

                if (match.Success)
                {
                    string version2 = match.Groups["Version"].Value;
                    if (version2 == "7")
                        archDir = "7.1.0";
                    else
                        archDir = null;
                }
            }
            else if (wdkArchitecture.StartsWith("uwp", StringComparison.Ordinal))
            {
                // A uwp tag must be followed by two dot-separated numbers, such as uwp10.0, for
                // the match to succeed.
                var match = System.Text.RegularExpressions.Regex.Match(
                    wdkArchitecture,
                    "uwp(\\d+)\\.(\\d+)",
                    System.Text.RegularExpressions.RegexOptions.CultureInvariant | System.Text.RegularExpressions.RegexOptions.ExplicitCapture);

                if (match.Success)
                {
                    // The group value is compared with three table strings, each selecting its own
                    // subdirectory name; any other value leaves archDir null.
                    string uwpVersion = match.Groups[StringTable4.GetString(-661656093)].Value;
                    if (uwpVersion == StringTable4.GetString(-661657214))
                        archDir = StringTable4.GetString(-661653964);
                    else if (uwpVersion == StringTable4.GetString(-661657555))
                        archDir = StringTable4.GetString(-661653938);
                    else if (uwpVersion == StringTable4.GetString(-661657132))
                        archDir = StringTable4.GetString(-661654477);
                    else
                        archDir = null;
                }
            }
        }

        // Get the root directory two levels above the specified path.
        string? rootPath = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(PathPolyfills.TrimEndingDirectorySeparator(path)));
        // GetDirectoryName returns null at a root, so a path without two parent levels is
        // rejected. Example: C:\a\b\c\ is trimmed to C:\a\b\c, giving root C:\a.
        if (string.IsNullOrEmpty(rootPath))
            return null;

        // Create the instance.
        return new EnvironmentInstallation(rootPath, archDir, version);
    }
}
