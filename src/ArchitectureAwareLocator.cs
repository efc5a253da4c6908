/*
 * Locates a framework installation from candidate install folders and a version interval. Path
 * lookups go through a SearchPathList built from the folders. ResolveFor tries an x64-specific
 * path first for X64 targets and otherwise falls back to the plain lookup. CreateValue yields the
 * oldest installation found within VersionRange.
 */
using Talrono.FX.IO;
using Talrono.FX.Math.Intervals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

class ArchitectureAwareLocator(
    Version version,
    string discriminator,
    Version releaseVersion,
    IEnumerable<string> installFolders,
    ValueInterval<Version?> interval) :
    DeferredValueBase(version, discriminator, releaseVersion)
{
    readonly SearchPathList _installFolderCandidates = new SearchPathList(installFolders);

    protected readonly ValueInterval<Version?> VersionRange = interval;

    public override string GetFrameworkName => _installFolderCandidates.FirstPath;

    /// <summary>
    /// Only a non-empty suffix with Architecture.X64 takes the shortcut: "x64" is inserted at index
    /// ^1 of the suffix, and that path is used only if it exists.
    /// </summary>
    public override string ResolveFor(string? suffix, Architecture? architecture)
    {
        if (!string.IsNullOrEmpty(suffix))
        {
            var shortcutSuffix = architecture == Architecture.X64 ? "x64" : null;
            if (shortcutSuffix is not null)
            {
                var shortcutPath = ResolvePath(FileSystem.InsertSubpath(suffix, new Index(1, true), shortcutSuffix));
                if (PathPolyfills.Exists(shortcutPath))
                    return shortcutPath;
            }
        }

        return ResolvePath(suffix);
    }

    /// <summary>
    /// An empty interval gives null. Otherwise the ascending sort makes FirstOrDefault pick the
    /// lowest version, or null when nothing is found.
    /// </summary>
    protected override object? CreateValue()
    {
        if (VersionRange.IsEmpty)
            return null;

        return InstallationQuery.FindInstallations(VersionRange, BitFlags2.AnyVersion | BitFlags2.AllArchitectures
            ).OrderBy(i => i.Version
            ).FirstOrDefault();
    }

    string ResolvePath(string? suffix) => _installFolderCandidates.ResolvePath(suffix);
}
