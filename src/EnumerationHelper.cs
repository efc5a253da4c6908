using System.Collections.Generic;
using Microsoft.Win32;

static partial class EnumerationHelper
{
    public static IEnumerable<string> EnumerateNames(ItemSource source)
    {
        // Opened read-only; a missing key yields an empty sequence instead of an error.
        using var root = Registry.LocalMachine.OpenSubKey(TextTable.jt(1291584261), false);
        if (root is null)
            yield break;

        // Reserved names are skipped unless the caller sets IncludeReserved.
        bool skipReserved = (source & ItemSource.IncludeReserved) == 0;
        foreach (var name in root.GetSubKeyNames())
        {
            // These three names are filtered the same way in SourceEnumeration; keep both lists in
            // step.
            if (skipReserved &&
                (name == TextTable.jt(1291584326) ||
                name == TextTable.jt(1291584183) ||
                name == TextTable.jt(1291584184)))
            {
                continue;
            }

            yield return name;
        }
    }
}
