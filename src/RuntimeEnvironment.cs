/*
 * Queries the running environment: the process executable path, the kind of runtime, a 32-bit OS
 * architecture, and a ranking that locators use to sort candidate architectures.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

static class RuntimeEnvironment
{
    public static string? GetProcessPath()
    {
        var proc = Process.GetCurrentProcess();

        // MainModule can be null, and the result is then null.
        return proc.MainModule?.FileName;
    }

    public static bool IsCoreRuntime()
        => !RuntimeInformation.FrameworkDescription.StartsWith(StringTable4.Get(-661662378), StringComparison.Ordinal);

    public static Architecture? GetCompatibleOsArchitecture()
    {
        Architecture? value = RuntimeInformation.OSArchitecture;
        // Only an X86 OS architecture is returned; every other value becomes null, so callers fall
        // back to their own default.
        if (value != Architecture.X86)
            value = null;
        return value;
    }

    /// <summary>
    /// Lower rank is better: 0 for the same architecture, 1 when the file is the 64-bit form of
    /// arch, 2 for the reverse, and int.MaxValue otherwise. For example, arch X86 with fileArch X64
    /// gives 1.
    /// </summary>
    public static int CompareArchitectures(Architecture arch, Architecture fileArch)
    {
        // Same architecture

        if (arch == fileArch)
            return 0; // best possible accuracy

        // Lower architecture

        if (IsCompatibleArchitecture(arch, fileArch))
            return 1;

        // Higher architecture

        if (IsCompatibleArchitecture(fileArch, arch))
            return 2;

        // Incompatible

        return int.MaxValue;
    }

    /// <summary>
    /// Directional: only X86 to X64 and Arm to Arm64 count, so swapping the arguments gives false.
    /// </summary>
    internal static bool IsCompatibleArchitecture(Architecture arch, Architecture fileArch)
    {
        return arch switch
        {
            Architecture.X86 when fileArch == Architecture.X64 => true,
            Architecture.Arm when fileArch == Architecture.Arm64 => true,
            _ => false
        };
    }
}
