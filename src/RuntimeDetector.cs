/*
 * Works out once, at type initialization, whether the process runs on .NET Core or later, Mono, or
 * .NET Framework, and returns that cached result.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

[EditorBrowsable(EditorBrowsableState.Never)]
static class RuntimeDetector
{
    private readonly static RuntimeFlavor _flavor = DetectFlavor();
    public static RuntimeFlavor GetInstance() => _flavor;

    static RuntimeFlavor DetectFlavor()
    {
        var fd = RuntimeInformation.FrameworkDescription;

        // .NET Framework also starts with ".NET " but has major version 4, so it falls through to
        // the Mono check.
        if (fd.StartsWith(".NET Core", StringComparison.Ordinal) ||
           (fd.StartsWith(".NET ", StringComparison.Ordinal) && Environment.Version.Major >= 5))
        {
            return RuntimeFlavor.Core;
        }
        else if (Type.GetType("Mono.Runtime") != null)
            return RuntimeFlavor.Mono;

        return RuntimeFlavor.Full;
    }
}
