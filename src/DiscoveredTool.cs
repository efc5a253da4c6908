using System;

/// <summary>
/// A build toolchain found on this machine: where it is, its version, what it can do, and how it
/// ranks among the products.
/// </summary>
abstract class DiscoveredTool
{
    /// <summary>
    /// The path that identifies the tool; tools at equivalent paths are the same tool.
    /// </summary>
    public abstract string PathIdentity { get; }

    /// <summary>
    /// The version the tool is known by (16.0 for any 16.x).
    /// </summary>
    public abstract Version RuntimeVersion { get; }

    /// <summary>
    /// The full version of the tool.
    /// </summary>
    public abstract Version ToolchainVersion { get; }

    public abstract Feature Capability { get; }

    public abstract ToolKind ToolKind { get; }

    /// <summary>
    /// The rank of the tool's product; lower ranks first.
    /// </summary>
    public abstract int GetDesignToolPriority();

    public override string ToString() => ToolchainVersion + " " + PathIdentity;
}
