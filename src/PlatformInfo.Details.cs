using System;

// The rest of PlatformInfo (src/PlatformInfo.cs): the framework component that the
// install provides, worked out once from its product version.
internal sealed partial class PlatformInfo
{
    /// <summary>
    /// The component: the release that the product version stands for (4.8.9032 is 4.8.1), at the
    /// install's directories.
    /// </summary>
    object EvaluateDetails() => new VersionedPlatformInfo(FrameworkVersions3.NormalizeVersion(version), architectures);

    public override FrameworkInstall Component => (FrameworkInstall)details.Value;
}
