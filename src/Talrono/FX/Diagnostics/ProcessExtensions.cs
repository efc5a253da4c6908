using Microsoft.Win32.SafeHandles;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Talrono.FX.Diagnostics
{
    /// <summary>
    /// Provides additional extension methods for <see cref="Process"/> class.
    /// </summary>
    public static partial class ProcessExtensions
    {
        /// <summary>
        /// Enumerates the chain of parent processes, starting with the immediate parent.
        /// </summary>
        /// <param name="process">The process to start from.</param>
        /// <returns>The sequence of parent processes.</returns>
        public static IEnumerable<Process> EnumerateParents(this Process process)
        {
            // Parameter process is reused as the cursor, so the caller's reference is never
            // changed.
            for (;;)
            {
                process = TryGetParentProcess(process);
                if (process == null)
                    break;
                // Each yielded process becomes the next starting point, so ancestors come out
                // nearest first; the walk is lazy and stops only when TryGetParentProcess returns
                // null.
                yield return process;
            }
        }
    }
}
