using System.IO;
using Microsoft.Win32;

/// <summary>
/// Judges a tool found through the registry: it can run while its registry key and its
/// directory are still there.
/// </summary>
sealed class RegistryKeyReference : IToolAvailability
{
    readonly DiscoveredTool tool;
    readonly RegistryView view;
    readonly string keyName;

    public RegistryKeyReference(DiscoveredTool tool, RegistryView view, string keyName)
    {
        this.tool = tool;
        this.view = view;
        this.keyName = keyName;
    }

    public Feature GetCapability()
    {
        using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
        using (var key = baseKey.OpenSubKey(keyName))
        {
            if (key == null || !Directory.Exists(tool.PathIdentity))
                return Feature.None;
        }
        return Feature.CanRunImmediately;
    }
}
