using System.Runtime.InteropServices;

readonly partial struct ArchitectureMap
{
    /// <summary>
    /// The architecture of the running process is the preferred one.
    /// </summary>
    static bool IsPreferredArchitecture(Architecture? architecture) => architecture == RuntimeInformation.ProcessArchitecture;
}
