using System;
using System.Collections.Generic;
using Microsoft.Win32;

sealed partial class RegistryKeyManager
{
    /// <summary>
    /// Yields the main key first, then one key per non-reserved source, if writable.
    /// </summary>
    IEnumerable<RegistryKey> EnumerateKeys(bool create)
    {
        string keyName = string.Concat(Root.GetInstallPath(), TextTable.jt(1291583923));
        RegistryKey? key = null;
        // The subkey is created only when the parent install key already exists, so creation never
        // builds the install path itself.
        if (create)
        {
            var parentKey = Registry.LocalMachine.OpenSubKey(Root.GetInstallPath(), false);
            if (parentKey != null)
            {
                parentKey.Close();
                key = Registry.LocalMachine.CreateSubKey(keyName);
            }
        }
        else
        {
            key = Registry.LocalMachine.OpenSubKey(keyName, true);
        }

        // In read mode a missing key is silently skipped; in create mode it is an error.
        if (key != null)
            yield return key;
        else if (create)
            throw new Exception(string.Format(TextTable.jt(1291583917), keyName));

        // Without write permission only the main key is returned.
        if (!HasWritePermission())
            yield break;

        foreach (string source in SourceEnumeration.EnumerateSources(ListSource.ExcludeReserved))
        {
            string? path = Root.GetRuntime().ResolvePath(source, PathMode.Native);
            if (path == null)
                continue;

            // The source path must exist before its subkey is opened or created; this probe handle
            // is disposed at once.
            using (var existingKey = RegistryHelper.OpenKey(path, false))
            {
                if (existingKey == null)
                    continue;
            }

            path = string.Concat(path, TextTable.jt(1291583923));
            var sourceKey = RegistryHelper.OpenKey(path, true);
            if (sourceKey == null)
            {
                // A failed create on one source is ignored so the remaining sources are still
                // returned.
                try
                {
                    sourceKey = RegistryHelper.CreateKey(path);
                }
                catch
                {
                    sourceKey = null;
                }
            }

            if (sourceKey != null)
                yield return sourceKey;
        }
    }
}
