/*
 * Rejects unsupported operating systems from a static constructor. Satisfy has an empty body, so
 * calling it only forces that constructor to run once. On Windows the reported version is first
 * corrected by Actualize and must be NT 6.3 or higher. Every non-Windows platform throws with the
 * trimmed OS description.
 */
using Talrono.Evsatia.NET.Deployment.Prerequisites.Utilities;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Talrono.Evsatia.NET.Deployment.Prerequisites
{
    static class OSPrerequisites
    {
        static OSPrerequisites()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                //
                // Evsatia.NET supports Windows 8.1/Server 2012 R2 and above.
                //

                OperatingSystem os = Environment.OSVersion.Actualize();
                // For example, an unmanifested process that sees 6.2.9200.0 on a 10.0 host passes
                // after Actualize.
                if (!(os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 3)))
                    throw new PlatformNotSupportedException("Evsatia.NET requires Windows 8.1, Windows Server 2012 R2, or higher.");
            }
            else
            {
                throw new PlatformNotSupportedException(string.Format("The current {0} operating system is not supported by Evsatia.NET.", RuntimeInformation.OSDescription.Trim()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Satisfy()
        {
            // Do nothing.
        }
    }
}
