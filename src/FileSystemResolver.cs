/*
 * Locates the source at a file-system path by finding its newest valid version in a fixed
 * subdirectory and building a ResolvedFileSystemSource. Find and Resolve pass no targets and an
 * infinite version range, so any found version is accepted. Find returns null on a miss, while
 * Resolve throws ItemNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Talrono.FX;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Linq;
using Talrono.FX.Math.Intervals;
using Talrono.FX.Versioning;

internal static partial class FileSystemResolver
{
    public static FileSystemSource ResolveLocal(string path) => Resolve(FileSystemView.Local, path);

    public static FileSystemSource Resolve(IReadOnlyFileSystemView view, string path)
    {
        FileSystemSource source = Find(view, path);
        if (source == null)
            throw new ItemNotFoundException(StringTable4.Get(-661662758));
        return source;
    }

    public static FileSystemSource FindLocal(string path) => Find(FileSystemView.Local, path);

    public static FileSystemSource Find(IReadOnlyFileSystemView view, string path)
    {
        ExceptionPolyfills.ThrowIfNull(view, StringTable4.Get(-661662821));
        ExceptionPolyfills.ThrowIfNull(path, StringTable4.Get(-661662802));

        return ResolveVersion(
            view,
            view.GetFullPath(path),
            Array.Empty<PlatformTarget2>(),
            Interval.Infinite<Version>());
    }

    internal static FileSystemSource ResolveVersion(
        IReadOnlyFileSystemView view,
        string path,
        IEnumerable<PlatformTarget2> targets,
        Interval<Version> versionRange)
    {
        SemanticVersion version = GetLatestVersion(view, path);
        if (version is null)
            return null;

        // An infinite range skips the Contains check, so any found version passes.
        if (!versionRange.IsInfinite && !versionRange.Contains((Version)version))
            return null;

        // Memoized because the targets are enumerated three times below.
        targets = targets.Memoize();

        ValueSources sources = MergeArchitectures(targets);

        // Only valid architectures are kept and de-duplicated before ScalarOrDefault reduces them
        // to the single value passed on.
        Architecture? architecture = targets
            .Select(x => SelectArchitecture(x))
            .Where(x => IsValidArchitecture(x))
            .Distinct()
            .ScalarOrDefault();

        // The first non-empty target wins; with no targets, target is null.
        string target = targets
            .Select(x => SelectTarget(x))
            .FirstOrDefault(x => IsNonEmpty(x));

        return new ResolvedFileSystemSource(view, path, sources, target, architecture, version);
    }

    static SemanticVersion GetLatestVersion(IReadOnlyFileSystemView view, string path)
    {
        // Versions are looked for two fixed path segments below the given path.
        string directory = view.JoinPaths(
            new ReadOnlySpan<string>(
                new[]
                {
                    path,
                    StringTable4.Get(-661662798),
                    StringTable4.Get(-661662641)
                }));

        // A missing version directory means no source is found.
        if (!view.DirectoryExists(directory))
            return null;

        // Subdirectories whose names fail to parse are dropped before the newest version is taken.
        return view.EnumerateDirectories(directory)
            .Select(x => ParseVersion(view, x))
            .Where(x => IsValidVersion(x))
            .Max();
    }

    /// <summary>
    /// Maps each target and folds the results with Combine, starting from default(ValueSources), so
    /// no targets yields that default.
    /// </summary>
    internal static ValueSources MergeArchitectures(IEnumerable<PlatformTarget2> targets) =>
        targets
            .Select(x => MapTarget(x))
            .Aggregate(default(ValueSources), (x, y) => Combine(x, y));
}
