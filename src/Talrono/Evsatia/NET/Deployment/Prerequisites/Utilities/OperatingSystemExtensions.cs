/*
 * Corrects the version that an unmanifested Windows process sees as exactly 6.2.9200.0 by parsing
 * it from the runtime's OS description. Any other input is returned unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace Talrono.Evsatia.NET.Deployment.Prerequisites.Utilities
{
    static class OperatingSystemExtensions
    {
        public static OperatingSystem Actualize(this OperatingSystem os)
        {
            //
            // Work around the contents of https://docs.microsoft.com/en-us/windows/desktop/SysInfo/getting-the-system-version:
            // "Applications not manifested for Windows 8.1 or Windows 10 will return the Windows 8 OS version value (6.2)."
            //

            if (os.Platform == PlatformID.Win32NT && os.Version == new Version(6, 2, 9200, 0))
            {
                string osDescription = RuntimeInformation.OSDescription;
                const string prefix = "Microsoft Windows ";
                // If the prefix is missing or the rest fails to parse, os stays as given.
                if (osDescription.StartsWith(prefix, StringComparison.Ordinal) && Version.TryParse(osDescription.Substring(prefix.Length), out Version? actualVersion))
                {
                    // Extends a three-part result to four parts. For example, "Microsoft Windows
                    // 10.0.19045" parses with Revision -1 and becomes 10.0.19045.0, so later
                    // comparisons match the four-part form.
                    if (actualVersion.Build != -1 && actualVersion.Revision == -1)
                        actualVersion = new Version(actualVersion.Major, actualVersion.Minor, actualVersion.Build, 0);

                    os = new(os.Platform, actualVersion);
                }
            }

            return os;
        }
    }
}
