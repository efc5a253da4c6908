/*
 * Validates the running runtime and, on Windows, the installed .NET Framework release, and
 * remembers each mode that passed so later calls skip the work. Options are cut down to the
 * External bit, which gives two modes. Internal mode also rejects Mono and requires a minimum
 * runtime major version. External mode checks only the registry release on Windows. The check and
 * the record both happen under a lock on the shared set. A failing check throws before Add, so it
 * is retried on the next call.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Talrono.Evsatia.NET.Deployment.Prerequisites
{
    static class RuntimePrerequisites
    {
        public static void Satisfy(ProductPrerequisitesOptions options)
        {
            // For example, AllPrerequisites (0xFFFF) becomes 0 and Runtime|External becomes
            // External, so the set holds at most two entries.
            options &= ProductPrerequisitesOptions.External;

            lock (m_SatisfiedOptions)
            {
                if (!m_SatisfiedOptions.Contains(options))
                {
                    ValidateRuntime((options & ProductPrerequisitesOptions.External) != 0);
                    m_SatisfiedOptions.Add(options);
                }
            }
        }

        static void ValidateRuntime(bool external)
        {
            if (!external)
            {
                RejectMono();
            }

            ValidateNET(external);
        }

        static void RejectMono()
        {
            if (Type.GetType("Mono.Runtime") is not null)
            {
                throw new PlatformNotSupportedException("Evsatia.NET cannot be run under Mono runtime.");
            }
        }

        static void ValidateNET(bool external)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // .NET Framework 4.x is the only supported runtime under Windows
                // in case of internal execution.
                if (!external && Environment.Version.Major < 4)
                    throw new PlatformNotSupportedException("Evsatia.NET requires .NET Framework 4.7.2 or higher to run.");

                // Reject all .NET Framework versions older than 4.7.2.
                if (GetFullNETFrameworkRelease() < 461808)
                    throw new PlatformNotSupportedException("Evsatia.NET requires .NET Framework 4.7.2 or higher to be installed on this machine.");
            }
            else
            {
                // .NET 5.0 and newer are the supported runtimes when running under MacOS, Linux and the rest.
                if (!external && Environment.Version.Major < 5)
                    throw new PlatformNotSupportedException("Evsatia.NET requires .NET 5.0 or newer to run.");
            }

            int GetFullNETFrameworkRelease()
            {
                // Reads the 32-bit registry view. A missing key or a non-integer Release value
                // yields 0, which fails the 461808 threshold.
                using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                using var key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full");
                return key?.GetValue("Release") as int? ?? 0;
            }
        }

        static readonly HashSet<ProductPrerequisitesOptions> m_SatisfiedOptions = new();
    }
}
