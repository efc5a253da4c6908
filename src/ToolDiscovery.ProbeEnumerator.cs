/*
 * An enumerator that yields at most one ToolLocation. In state 0, MoveNext requires that C:\tools
 * exists and uses "pwsh" when a file of that exact name is inside it. Otherwise it takes the first
 * "powershell" that CommandShell.Where finds and sets ProbeFlags.Environment. When no shell is
 * found the sequence ends; otherwise the location goes into current and the state moves to 1,
 * where the next MoveNext ends the sequence. Any other state returns false at once.
 */
using Talrono.FX.Diagnostics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

static partial class ToolDiscovery
{
    static partial class ProbeSet
    {
        public static partial class ProbeCatalog
        {
            internal sealed partial class ProbeEnumerator :
                IEnumerable<IInstallRoot>,
                IEnumerator<IInstallRoot>,
                IDisposable
            {
                [DebuggerHidden]
                public ProbeEnumerator(int initialState)
                {
                    state = initialState;
                    // Records the creating thread's managed id.
                    threadId = Environment.CurrentManagedThreadId;
                }

                bool IEnumerator.MoveNext()
                {
                    switch (state)
                    {
                        case 0:
                            // The state is set to -1 before any check, so each early return leaves
                            // the enumerator finished.
                            state = -1;

                            const string rootPath = @"C:\tools";

                            if (!Directory.Exists(rootPath))
                                return false;

                            var probeFlags = ProbeFlags.None;

                            string? shellPath = "pwsh";
                            // Only the file name "pwsh" with no extension is checked, and only
                            // inside C:\tools.
                            if (!File.Exists(Path.Combine(rootPath, shellPath)))
                            {
                                shellPath = CommandShell.Where("powershell").FirstOrDefault();
                                // The Environment flag marks a shell found by the search, not the
                                // one under C:\tools.
                                if (shellPath != null)
                                    probeFlags |= ProbeFlags.Environment;
                            }

                            if (shellPath == null)
                                return false;

                            // The root stays C:\tools even when the shell came from the search.
                            current = new ToolLocation(rootPath, shellPath, probeFlags);
                            state = 1;
                            return true;

                        case 1:
                            // The single item has already been yielded, so the sequence ends here.
                            state = -1;
                            return false;

                        default:
                            return false;
                    }
                }
            }
        }
    }
}
