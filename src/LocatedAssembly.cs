/*
 * Describes a toolchain found at a fixed folder. Its target name and version come lazily from an
 * explicit platform name or from the manifest returned by GetManifest. The target name also picks
 * the tools subfolder. The target and the preview flag are each computed on first read and then
 * cached. The base-class version passed to the constructor only feeds the preview check and acts
 * as a fallback when the manifest gives no usable version.
 */
using System;
using System.IO;

abstract class LocatedAssembly : ToolchainLocatorBase
{
    readonly string location;
    /// <summary>
    /// Stays null until Target is first read; after that it holds the candidate built by
    /// CreateTarget.
    /// </summary>
    VersionCandidate? target;
    readonly string? platformName;
    /// <summary>
    /// Null means the preview check has not run yet.
    /// </summary>
    bool? isPreview;

    public LocatedAssembly(string location, string? platformName, Version version) : base(version)
    {
        this.location = location;
        this.platformName = platformName;
    }

    public override string DefaultLocation => location;

    public override string ToolsPath
    {
        get
        {
            string name = Target.Name;
            string folder;

            // Each known target name maps to its own folder, and any other name uses the default
            // folder in the else branch.
            if (name == StringTable4.Get(-661655041))
                folder = StringTable4.Get(-661656577);
            else if (name == StringTable4.Get(-661654898))
                folder = StringTable4.Get(-661656499);
            else if (name == StringTable4.Get(-661654753))
                folder = StringTable4.Get(-661656453);
            else if (name == StringTable4.Get(-661654569))
                folder = StringTable4.Get(-661656561);
            else if (name == StringTable4.Get(-661655117))
                folder = StringTable4.Get(-661656702);
            else if (name == StringTable4.Get(-661654928))
                folder = StringTable4.Get(-661656682);
            else if (name == StringTable4.Get(-661654840))
                folder = StringTable4.Get(-661656646);
            else if (name == StringTable4.Get(-661654719))
                folder = StringTable4.Get(-661656496);
            else
                folder = StringTable4.Get(-661656560);

            // The result joins a fixed root with the chosen folder; it is not combined with
            // DefaultLocation.
            return Path.Combine(StringTable4.Get(-661656537), folder);
        }
    }

    public override string ResolvePath(string? relativePath)
    {
        // A null relative path resolves to the location itself, made absolute.
        string path = Path.GetFullPath(Path.Combine(DefaultLocation, relativePath ?? string.Empty));
        // Only the null case gets a trailing separator, so the result for the bare location reads
        // as a directory path.
        if (relativePath == null)
            path += Path.DirectorySeparatorChar;
        return path;
    }

    public override VersionCandidate Target => target ??= CreateTarget();

    VersionCandidate CreateTarget()
    {
        ToolchainManifest? manifest = GetManifest();
        string? name = platformName;

        // A platform name passed to the constructor wins, and the manifest is read for a name only
        // when none was given.
        if (name == null && manifest != null)
        {
            string edition = manifest.Edition;
            if (edition == StringTable4.Get(-661657214))
                name = StringTable4.Get(-661653964);
            else if (edition == StringTable4.Get(-661657555))
                name = StringTable4.Get(-661653938);
            else if (edition == StringTable4.Get(-661657132))
                name = StringTable4.Get(-661654477);
            else
                name = null;

            // Features are scanned only when the edition matched nothing. The loop resets name on
            // each pass and stops at the first matching feature.
            if (name == null)
            {
                string[]? features = manifest.Features;
                if (features != null)
                {
                    foreach (string feature in features)
                    {
                        name = feature == StringTable4.Get(-661656523) ? StringTable4.Get(-661654753) : null;
                        if (name != null)
                            break;
                    }
                }
            }
        }

        // With neither a given name nor a manifest match, the target gets a fixed fallback name.
        if (name == null)
            name = StringTable4.Get(-661657507);

        Version version = base.Version;
        // A manifest version replaces the constructor version only if it parses; a missing or
        // malformed one keeps base.Version.
        if (manifest != null && Version.TryParse(manifest.Version, out var manifestVersion))
            version = manifestVersion;

        return new ArchitectureRange(name, version, GetArchitecture());
    }

    /// <summary>
    /// Reports the target's version, which may differ from base.Version when the manifest supplied
    /// one.
    /// </summary>
    public override Version Version => Target.Version;

    public override bool IsPreview
    {
        get
        {
            if (isPreview is null)
                isPreview = ComputeIsPreview();
            return isPreview.Value;
        }
    }

    bool ComputeIsPreview()
    {
        // Checks base.Version rather than the target's version, and below the release threshold it
        // returns false without reading the manifest.
        if (!(base.Version >= WindowsVersions.Release150()))
            return false;

        ToolchainManifest? manifest = GetManifest();
        // The channel is compared without regard to case; a missing manifest gives a null channel,
        // so the result is false.
        return string.Equals(manifest?.Channel, StringTable4.Get(-661656347), StringComparison.OrdinalIgnoreCase);
    }
}
