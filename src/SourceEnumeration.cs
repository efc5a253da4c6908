using System.Collections.Generic;
using Microsoft.Win32;

static class SourceEnumeration
{
    public static IEnumerable<string> EnumerateSources(ListSource source)
    {
        using var root = Registry.LocalMachine.OpenSubKey(TextTable.jt(1291584261), false);
        if (root is null)
            yield break;

        foreach (string versionName in root.GetSubKeyNames())
        {
            // Unlike EnumerationHelper, filtering here is opt-in through ExcludeReserved.
            if ((source & ListSource.ExcludeReserved) != 0 &&
                (versionName == TextTable.jt(1291584326) ||
                versionName == TextTable.jt(1291584183) ||
                versionName == TextTable.jt(1291584184)))
            {
                continue;
            }

            yield return versionName;
        }
    }
}
