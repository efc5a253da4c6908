using System;
using System.Net;
using System.Runtime.CompilerServices;

namespace Talrono.Evsatia.NET.Deployment.Prerequisites
{
    static class NetworkPrerequisites
    {
        /// <summary>
        /// Runs once per process, on the first Satisfy call; the empty Satisfy exists only to
        /// trigger this constructor.
        /// </summary>
        static NetworkPrerequisites()
        {
            OperatingSystem os = Environment.OSVersion;

            if (os.Platform == PlatformID.Win32NT)
            {
                // Extend the legacy default protocol set with TLS 1.1 and TLS 1.2,
                // and with TLS 1.3 on Windows 11 and newer.

                if (ServicePointManager.SecurityProtocol == (SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls))
                {
                    // Protocols are only added to the legacy Ssl3|Tls default, so a protocol set
                    // the host already chose is kept.
                    var protocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    // Build 22000 is the first Windows 11 build; older builds do not get TLS 1.3.
                    if (os.Version >= new Version(10, 0, 22000))
                        protocol |= SecurityProtocolType.Tls13;
                    ServicePointManager.SecurityProtocol |= protocol;
                }

                // Below 6.3 TLS 1.2 is added even when the default was already changed.
                if (os.Version < new Version(6, 3))
                {
                    // Older Windows versions need TLS 1.2 to be enabled explicitly.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                }
            }
        }

        /// <summary>
        /// NoInlining keeps this call in place so the static constructor runs at the point Satisfy
        /// is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Satisfy()
        {
            // Do nothing.
        }
    }
}
