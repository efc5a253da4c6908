using System;

/// <summary>
/// An installed product as a discovered tool: its version, the features set on it and the
/// availability that judges whether it can run.
/// </summary>
abstract class InstallationBase : DiscoveredTool
{
    readonly Version version;
    Feature features;
    IToolAvailability availability;

    protected InstallationBase(Version version)
    {
        this.version = version;
    }

    public abstract ProductInfo ProductInfo { get; }

    public override Version RuntimeVersion => KnownVersions.NormalizeVersion(version);

    public override Version ToolchainVersion => version;

    public override Feature Capability => features | (availability?.GetCapability() ?? Feature.None);

    public override ToolKind ToolKind => ToolKind.Product;

    public override int GetDesignToolPriority() => MsBuildLocator.GetProductOrder(ProductInfo);

    public void AddFeature(Feature feature)
    {
        features |= feature;
    }

    public void SetAvailability(IToolAvailability value)
    {
        availability = value;
    }
}
