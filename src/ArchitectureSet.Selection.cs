using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

// The rest of ArchitectureSet (src/ArchitectureSet.cs): which of the given
// architectures this process runs.
internal readonly partial struct ArchitectureSet
{
    /// <summary>
    /// The process architecture when it is there, else X64 for an Arm64 process (which runs it),
    /// else X86; null when none of these is there.
    /// </summary>
    static Architecture? SelectArchitecture(IEnumerable<Architecture> architectures)
    {
        var process = RuntimeInformation.ProcessArchitecture;
        Architecture?[] candidates = [process, process == Architecture.Arm64 ? Architecture.X64 : null, Architecture.X86];
        return candidates.FirstOrDefault(x => x.HasValue && architectures.Contains(x.Value));
    }

    private sealed partial class SelectorCache
    {
        internal Architecture GetArchitecture(KeyValuePair<Architecture, IEnumerable<string>> pair) => pair.Key;

        internal IEnumerable<string> GetPaths(KeyValuePair<Architecture, IEnumerable<string>> pair) => pair.Value;
    }
}
