/*
 * Describes a toolchain backed by a KeyNameItem. Locations, the tools path and path resolution
 * come from that item, and the preview flag comes from it when it implements IPreviewSource. The
 * target is built once from the item's name, and its architecture may then be pinned or adjusted
 * for the host.
 */
using System;
using System.Runtime.InteropServices;

sealed class PlatformAssembly : ToolchainLocatorBase
{
    bool? isPreview;
    readonly KeyNameItem item;
    VersionCandidate? target;

    public PlatformAssembly(KeyNameItem item, Version version) : base(version)
    {
        this.item = item;
        // Registration runs during construction, so the wrapped item is cached before any member
        // of this instance is read.
        AddToCache(new ForwardingWrapper2(item));
    }

    public override int GetPriority() => -20;

    public override string DisplayPath
    {
        get
        {
            string name = Target.Name;
            // Platform folder names take their display path from FrameworkFolderNames using the
            // base version; any other name falls back to the item's first location.
            if (FrameworkFolderNames.IsPlatformFolder(name))
                return FrameworkFolderNames.GetFrameworkFolders(name, Version);
            return item.GetLocation(0);
        }
    }

    public override bool IsPreview
    {
        get
        {
            if (isPreview is null)
                isPreview = (item as IPreviewSource)?.IsPreview ?? false;
            return isPreview.Value;
        }
    }

    public override string DefaultLocation => item.Location;

    public override string ToolsPath => item.ToolsPath;

    public override string ResolvePath(string? relativePath) => item.ResolvePath(relativePath);

    public override VersionCandidate Target => target ??= CreateTarget();

    VersionCandidate CreateTarget()
    {
        VersionCandidate candidate = new PlatformTarget(item.Name);
        Version version = candidate.Version;

        // An older candidate that reports no architecture is pinned to X86.
        if (version < new Version(17, 7, 34031, 279) && candidate.Architecture is null)
            return new ArchitectureRange(candidate.Name, candidate.Version, Architecture.X86);

        // Retargeting needs both a major version of at least 17 and an X64 candidate.
        bool retarget = version.Major >= 17 && candidate.Architecture == Architecture.X64;
        if (retarget)
        {
            var hostArchitecture = ArchitectureDetector.GetX86Architecture();
            // The detector result decides the rest: retargeting goes ahead only when it is null or
            // Arm64.
            retarget = hostArchitecture is null || hostArchitecture == Architecture.Arm64;
        }

        if (retarget)
        {
            var architecture = GetArchitecture();
            // Example: version 17.8 with an X64 candidate, the detector returning Arm64 and
            // GetArchitecture returning Arm64 gives an ArchitectureRange for Arm64. If
            // GetArchitecture returns null or X64, the candidate is kept.
            if (architecture != null && architecture != Architecture.X64)
                candidate = new ArchitectureRange(candidate.Name, candidate.Version, architecture);
        }

        return candidate;
    }
}
