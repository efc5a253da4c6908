/*
 * Locates one registry subkey under a fixed hive and view. OpenKey throws a TargetException naming
 * the target's environment when the key is absent.
 */
using Microsoft.Win32;

sealed class RegistryKeyLocator : LocatorBase, IComponent
{
    TargetBase m_Target;
    RegistryHive m_Hive;
    RegistryView m_View;
    string m_SubKeyName;

    public RegistryKeyLocator(TargetBase target, RegistryHive hive, RegistryView view, string subKeyName)
    {
        m_Target = target;
        m_Hive = hive;
        m_View = view;
        m_SubKeyName = subKeyName;
    }

    public RegistryKey OpenKey()
    {
        var key = TryOpenKey();
        if (key == null)
            throw new TargetException(string.Format(StringTable4.GetString(-661660209), m_Target.Environment));
        return key;
    }

    public RegistryKey? TryOpenKey()
    {
        // The base key is disposed right away. The returned subkey, opened read-only, has its own
        // handle, which the caller must dispose.
        using (var baseKey = RegistryKey.OpenBaseKey(m_Hive, m_View))
            return baseKey.OpenSubKey(m_SubKeyName);
    }
}
