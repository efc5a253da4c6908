/*
 * Locates a product package under a base directory by taking the highest parseable semantic
 * version among its version-named subdirectories. It then wraps that version with settings merged
 * from the SDK requirements. The public entry points resolve the directory to a full path and call
 * CreatePackage with no requirements and an unbounded version interval. They differ only in the
 * file system view they use and in whether a missing package gives null or an
 * InstallationException.
 */
using Talrono.FX;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Linq;
using Talrono.FX.Math.Intervals;
using Talrono.FX.Versioning;
using System;
using System.Collections.Generic;
using System.Linq;

static partial class PackageLocator
{
    public static IViewProvisionIntent FindPackage(string baseDirectory)
    {
        return FindPackageOrThrow(FileSystemView.Local, baseDirectory);
    }

    public static IViewProvisionIntent FindPackageOrThrow(IReadOnlyFileSystemView fileSystemView, string baseDirectory)
    {
        return FindPackageAtPath(fileSystemView, baseDirectory) ?? throw new InstallationException("Evsatia package is not found.");
    }

    public static IViewProvisionIntent? FindLocalPackage(string baseDirectory)
    {
        return FindPackageAtPath(FileSystemView.Local, baseDirectory);
    }

    public static IViewProvisionIntent? FindPackageAtPath(IReadOnlyFileSystemView fileSystemView, string baseDirectory)
    {
        ExceptionPolyfills.ThrowIfNull(fileSystemView);
        ExceptionPolyfills.ThrowIfNull(baseDirectory);

        var packageDirectory = fileSystemView.GetFullPath(baseDirectory);
        return CreatePackage(fileSystemView, packageDirectory, [], Interval.Infinite<Version>());
    }

    static SemanticVersion? GetProductVersion(IReadOnlyFileSystemView fileSystemView, string baseDirectory)
    {
        var versionsDirectory = fileSystemView.JoinPaths(baseDirectory, Purpose, SubVersionsDirectory);

        if (!fileSystemView.DirectoryExists(versionsDirectory))
            return null;

        // The latest product version in case of multiple product versions.
        return
            fileSystemView.EnumerateDirectories(versionsDirectory)
            .Select(path => SemanticVersion.TryParse(fileSystemView.GetFileName(path)))
            .Where(v => v != null)
            .Max();
    }

    internal static IViewProvisionIntent? CreatePackage(IReadOnlyFileSystemView fileSystemView, string baseDirectory, IEnumerable<SdkInstallation> requirements, Interval<Version> productVersionInterval)
    {
        var productVersion = GetProductVersion(fileSystemView, baseDirectory);
        if (productVersion is null)
            return null;

        // A version outside a bounded interval is treated the same as no version found, and null
        // is returned.
        if (!productVersionInterval.IsInfinite && !productVersionInterval.Contains((Version)productVersion))
            return null;

        // The requirements are enumerated three separate times below, for the sources, the
        // architecture and the description.
        requirements = requirements.Memoize();

        var distribution = CombineFlags(requirements);

        var architecture =
            requirements
            .Select(req => req.GetArchitecture())
            .Where(x => x != null)
            .Distinct()
            .ScalarOrDefault();

        // Only the first non-null Description is used, so later requirements cannot replace it.
        var translations =
            requirements
            .Select(req => req.Description)
            .FirstOrDefault(language => language != null);

        return new ReadOnlySdkCandidate(fileSystemView, baseDirectory, distribution, translations, architecture, productVersion);
    }

    internal static SearchSources CombineFlags(IEnumerable<SdkInstallation> requirements)
    {
        // ORs each requirement's sources together starting from None, so an empty list gives None,
        // and requirements yielding A and B give A | B.
        return
            requirements
            .Select(req => req.GetSources())
            .Aggregate(SearchSources.None, (x, y) => x | y);
    }
}
