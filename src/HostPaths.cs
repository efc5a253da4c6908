/*
 * Supplies the host executable file name for the current OS, and finds which of the two
 * platform-specific names exists in a directory of a file-system view.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Talrono.FX.IO.Vfs;

static class HostPaths
{
    public static string GetExecutableFileName()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return ResourceStrings.Get(-939557921);

        return ResourceStrings.Get(-939558743);
    }

    public static String ResolveExecutableFrom(IReadOnlyFileSystemView view, String directory)
    {
        // The Windows name is probed before the other one; if neither file exists in the
        // directory, an InstallationException is thrown rather than null being returned.
        return
            new[]
            {
                ResourceStrings.Get(-939557921),
                ResourceStrings.Get(-939558743),
            }
            .FirstOrDefault(name => view.FileExists(Path.Combine(directory, name)))
            ?? throw new InstallationException(ResourceStrings.Get(-939559788));
    }
}
