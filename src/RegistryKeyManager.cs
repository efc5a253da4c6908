/*
 * Creates and deletes one named subkey under each root key that EnumerateKeys yields, for a single
 * installation given at construction. Both operations reject a null or empty name before they
 * touch the registry. Creation writes four values into every root and then, once, asks the
 * installation's runtime to rebuild its path.
 */
using Microsoft.Win32;
using System;

sealed partial class RegistryKeyManager
{
    readonly RuntimeInstallation Root;

    internal RegistryKeyManager(RuntimeInstallation root) => Root = root;

    static void ValidateName(string name)
    {
        if (string.IsNullOrEmpty(name))
            throw new ArgumentException(
                TextTable.jt(1291583966),
                TextTable.jt(1291583771));
    }

    /// <summary>
    /// Returns true when the platform value is 4 or more, or when it is exactly 3 and the kind is
    /// 4. For example, platform 3 with kind 2 gives false.
    /// </summary>
    bool HasWritePermission()
    {
        if ((int)Root.GetPlatform() >= 4 ||
            Root.GetPlatform() == (ComponentState)3 &&
            Root.GetKind() == (ExecutionState)4)
            return true;

        return false;
    }

    public bool DeleteKey(string name)
    {
        ValidateName(name);

        bool deleted = false;

        foreach (RegistryKey rootKey in EnumerateKeys(false))
        {
            try
            {
                // DeleteSubKey throws ArgumentException when the subkey is missing, so roots
                // without it are skipped. The result is true if at least one root deleted it.
                // Other exceptions, such as a subkey that still has children, propagate.
                rootKey.DeleteSubKey(name);

                deleted = true;
            }
            catch (ArgumentException)
            {
            }
        }

        return deleted;
    }

    public void CreateKeyWithValues(
        string name,
        string secondValue,
        string firstValue,
        string thirdValue,
        RegistryCode code)
    {
        ValidateName(name);

        foreach (RegistryKey rootKey in EnumerateKeys(true))
        {
            // CreateSubKey opens the key if it already exists, so existing values are overwritten.
            using (RegistryKey key = rootKey.CreateSubKey(name))
            {
                // A null string is stored as an empty string, since SetValue rejects null. Note
                // that firstValue comes second in the parameter list.
                key.SetValue(
                    TextTable.jt(1291583744),
                    firstValue ?? string.Empty);
                key.SetValue(
                    TextTable.jt(1291583858),
                    secondValue ?? string.Empty);
                key.SetValue(
                    TextTable.jt(1291583844),
                    thirdValue ?? string.Empty);
                key.SetValue(
                    TextTable.jt(1291583830),
                    (int)code);
            }
        }

        // Runs after every root has been written, even if EnumerateKeys yielded none.
        Root.GetRuntime().BuildPath();
    }
}
