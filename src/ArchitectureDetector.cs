/*
 * Returns the operating system architecture only when it is X86, and null for every other
 * architecture.
 */
using System.Runtime.InteropServices;

static class ArchitectureDetector
{
    public static Architecture? GetX86Architecture()
    {
        Architecture? architecture = RuntimeInformation.OSArchitecture;

        if (architecture != Architecture.X86)
            architecture = null;

        return architecture;
    }
}
