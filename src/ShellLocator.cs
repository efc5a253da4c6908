using Talrono.FX.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;

static class ShellLocator
{
    static class ShellLocatorLookup
    {
        public static class ShellLookupScope
        {
            #region Evsatia.NET Paths
            public static IEnumerable<ManifestItem2> Enumerate()
            {
                // Nothing is reported unless the installation directory exists, even if the
                // executable could be found on the path.
                var directoryPath = StringTable2.Get(1680959730);
                if (Directory.Exists(directoryPath))
                {
                    var flags = LookupFlags.None;
                    var executablePath = StringTable2.Get(1680959718);
                    // The executable in the installation directory wins; the system path is
                    // searched only when it is absent.
                    if (!File.Exists(executablePath))
                    {
                        executablePath = CommandShell.Where(StringTable2.Get(1680959506)).FirstOrDefault();

                        // FromPath records that the executable came from the path search rather
                        // than from the installation directory.
                        if (executablePath != null)
                            flags |= LookupFlags.FromPath;
                    }

                    if (executablePath != null)
                        yield return new ShellCommandInfo(directoryPath, executablePath, flags);
                }
            }
            #endregion
        }
    }
}
