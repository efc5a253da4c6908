using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Several tools offered as one: the group answers for its newest tool; an empty group has no
/// path, version or capability.
/// </summary>
sealed class VersionSorter : DiscoveredTool
{
    readonly List<DiscoveredTool> tools;

    public VersionSorter(List<DiscoveredTool> tools)
    {
        this.tools = tools.OrderByDescending(x => x.ToolchainVersion).ToList();
    }

    DiscoveredTool Newest => tools.FirstOrDefault();

    public override string PathIdentity => Newest?.PathIdentity;

    public override Version RuntimeVersion => Newest?.RuntimeVersion;

    public override Version ToolchainVersion => Newest?.ToolchainVersion;

    public override Feature Capability => Newest?.Capability ?? Feature.None;

    public override ToolKind ToolKind => Newest?.ToolKind ?? ToolKind.Product;

    public override int GetDesignToolPriority() => Newest?.GetDesignToolPriority() ?? int.MaxValue;
}
