/*
 * Writes and deletes subkeys beneath a root key that the locator opens, or creates, with write
 * access on each call.
 */
using System;
using Microsoft.Win32;

using Talrono.Evsatia.NET.Deployment.Resources;

internal sealed class RegistryWriter
{
    RegistryLocator locator;

    internal RegistryWriter(RegistryLocator locator)
    {
        this.locator = locator;
    }

    RegistryKey OpenRootKey() => locator.OpenOrCreateKey(Resources.RegistryWriter_RootKeyPath, true);

    public void WriteDefaultValue(string name, string value)
    {
        using var rootKey = OpenRootKey();
        using var key = rootKey.CreateSubKey(name);
        // A null name sets the key's default (unnamed) value.
        key.SetValue(null, value);
    }

    public bool DeleteKey(string name)
    {
        using var rootKey = OpenRootKey();
        try
        {
            rootKey.DeleteSubKey(name);
        }
        catch (ArgumentException)
        {
            // DeleteSubKey throws ArgumentException when the subkey is missing, and that case is
            // reported here as false.
            return false;
        }
        return true;
    }
}
