/*
 * Answers questions about the running process and about architectures: the main module's file,
 * whether the runtime is accepted, whether the OS is x86, and how close two architectures are.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

static class ProcessHost
{
    public static String GetProcessFileName()
    {
        return Process.GetCurrentProcess().MainModule?.FileName;
    }

    public static Boolean IsSupportedRuntime()
    {
        // A runtime whose description starts with a fixed resource string is rejected, using an
        // ordinal, case-sensitive match.
        if (RuntimeInformation.FrameworkDescription.StartsWith(ResourceStrings.Get(-939559814), StringComparison.Ordinal))
            return false;

        return true;
    }

    public static Architecture? GetX86ArchitectureOrNull()
    {
        var architecture = RuntimeInformation.OSArchitecture;
        return architecture == Architecture.X86 ? architecture : null;
    }

    /// <summary>
    /// Returns a rank where lower means closer: 0 when equal, 1 when first runs on second, 2 for
    /// the reverse, and Int32.MaxValue otherwise. For example, (X64, X86) gives 2, because X86 is
    /// compatible with X64.
    /// </summary>
    public static Int32 CompareArchitectures(Architecture first, Architecture second)
    {
        if (first == second)
            return 0;

        if (IsCompatibleArchitecture(first, second))
            return 1;

        if (IsCompatibleArchitecture(second, first))
            return 2;

        return Int32.MaxValue;
    }

    /// <summary>
    /// Only X86 on X64 and Arm on Arm64 count as compatible, and the relation runs one way only.
    /// </summary>
    internal static Boolean IsCompatibleArchitecture(Architecture first, Architecture second)
    {
        switch (first)
        {
            case Architecture.X86:
                if (second == Architecture.X64)
                    return true;
                break;

            case Architecture.Arm:
                if (second == Architecture.Arm64)
                    return true;
                break;
        }

        return false;
    }
}
