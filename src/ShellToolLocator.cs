/*
 * Chooses a search by operating system: Linux enumerates ShellLookup.ShellCommandSearch, macOS
 * enumerates ShellFolderSearch, and any other platform gets an empty sequence. The public method
 * forwards to the core method.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static partial class ShellToolLocator
{
    public static IEnumerable<LocalStore> GetDotNetCoreDescriptorAssemblyRoots(RuntimeKind kind)
    {
        return GetDotNetCoreDescriptorAssemblyRootsCore();
    }

    private static IEnumerable<LocalStore> GetDotNetCoreDescriptorAssemblyRootsCore()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            return ShellLookup.ShellCommandSearch.Enumerate();
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return ShellLookup.ShellFolderSearch.Enumerate();
        }
        else
        {
            return [];
        }
    }
}
