/*
 * Reports Windows or UNIX for the running OS. It also returns the first of those two names, trying
 * Windows first, that IsPlatformEntry accepts for the given view and name.
 */
using System.Linq;
using System.Runtime.InteropServices;
using Talrono.FX.IO.Vfs;

internal static partial class Platform
{
    public static string GetPlatformName()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return "Windows";
        else
            return "UNIX";
    }

    public static string FindPlatformEntry(IReadOnlyFileSystemView fileSystemView, string relativeName)
    {
        // When neither name is accepted it throws ItemNotFoundException, so the result is never
        // null.
        return
            new[] { "Windows", "UNIX" }.FirstOrDefault(x => IsPlatformEntry(fileSystemView, relativeName, x)) ??
            throw new ItemNotFoundException("Platform entry not found.");
    }
}
