/*
 * Opens or creates registry keys from path strings whose prefix selects the users or current-user
 * hive; any other path yields null.
 */
using Microsoft.Win32;
using System;

internal static class RegistryHelper
{
    public static RegistryKey? OpenKey(string name, bool writable) => OpenRegistryKey(ref name)?.OpenSubKey(name, writable);

    public static RegistryKey? CreateKey(string name) => OpenRegistryKey(ref name)?.CreateSubKey(name);

    /// <summary>
    /// Takes the path by reference so callers get it back with a fixed number of leading characters
    /// removed, ready for OpenSubKey or CreateSubKey.
    /// </summary>
    static RegistryKey? OpenRegistryKey(ref string path)
    {
        if (path.StartsWith(RegistryStrings.HkuPathPrefix, StringComparison.Ordinal))
        {
            path = path.Substring(11);
            return Registry.Users;
        }
        else if (path.StartsWith(RegistryStrings.HkcuPathPrefix, StringComparison.Ordinal))
        {
            path = path.Substring(18);
            return Registry.CurrentUser;
        }

        return null;
    }
}
