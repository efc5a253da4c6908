using System.Collections.Generic;
using Microsoft.Win32;

static partial class ReleaseCatalog
{
    private static partial class ReleaseHolder
    {
        public static partial class ReleaseLookup
        {
            public static IEnumerable<IReleaseInfo> EnumerateReleases()
            {
                // The 64-bit view is forced so a 32-bit installer process still reads the native
                // key instead of the redirected one.
                using var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

                using var key = root.OpenSubKey(TextTable.jt(1291588239));
                if (key is not null)
                {
                    var release = ReadRelease(key);
                    // A key that ReadRelease cannot turn into a release is skipped, not reported.
                    if (release is not null)
                        yield return release;
                }
            }
        }
    }
}
