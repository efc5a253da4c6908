using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Talrono.Evsatia.NET.Deployment.Prerequisites
{
    static class ProcessPrerequisites
    {
        static ProcessPrerequisites()
        {
            // Must run before any native module is loaded, so ProductPrerequisites calls it only
            // after the OS and runtime checks.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                //
                // Detach executable search path from current directory before
                // attempting to load any native modules.
                //

                NativeMethods.Windows.SetDllDirectory("");
                // Permanent means the safe search mode cannot be turned off later in this process.
                NativeMethods.Windows.SetSearchPathMode(NativeMethods.Windows.BaseSearchPathFlags.Safe | NativeMethods.Windows.BaseSearchPathFlags.Permanent);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Satisfy()
        {
            // Do nothing.
        }
    }
}
