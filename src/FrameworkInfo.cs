/*
 * Builds a framework location from environment variables. It reads a directory path from one
 * variable and a version from a second, falling back to a third when no version parses. It returns
 * null unless a path is set, a version parses, the version lies in the requested range and the
 * directory exists. The result stores the path without its trailing separator and uses the
 * environment path set as its base locator.
 */
using System;
using System.IO;
using Talrono.FX.IO;
using Talrono.FX.Math.Intervals;

sealed class FrameworkInfo : LocatedAssembly
{
    FrameworkInfo(string path, Version version) :
        base(path, null, version)
    {
        SetBaseLocator(PathSet.Environment);
    }

    public static FrameworkInfo? TryLocate(Interval<Version> range)
    {
        string? path = Environment.GetEnvironmentVariable(StringTable4.GetString(-661656614));
        if (string.IsNullOrEmpty(path))
            return null;

        string? versionText = Environment.GetEnvironmentVariable(StringTable4.GetString(-661656593));
        Version.TryParse(versionText, out var version);

        if (version is null && versionText != null)
        {
            // A prerelease suffix is cut at the first hyphen and the text parsed again, so
            // 8.0.1-preview gives 8.0.1.
            int j = versionText.IndexOf('-');
            if (j != -1)
            {
                versionText = versionText.Substring(0, j);
                Version.TryParse(versionText, out version);
            }
        }

        if (version is null)
        {
            versionText = Environment.GetEnvironmentVariable(StringTable4.GetString(-662446101));
            Version.TryParse(versionText, out version);
        }

        if (version is null)
            return null;

        if (!range.Contains(version))
            return null;

        if (!Directory.Exists(path))
            return null;

        return new FrameworkInfo(PathPolyfills.TrimEndingDirectorySeparator(path), version);
    }
}
