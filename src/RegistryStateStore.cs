/*
 * Persists a name's first-use time, last-use time, access count and optional custom text in the
 * Windows registry, each encrypted with DES under a fixed key and IV. The constructor reads any
 * stored entry, passes its values to the base Touch, and rewrites the entry when Touch returns
 * true; SaveState rewrites it on demand. An entry is a subkey whose default value holds the
 * encrypted name, and every write replaces it with a freshly named subkey.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

#nullable enable

sealed class RegistryStateStore : ExpiringResource
{
    /// <summary>
    /// Starts from now, now and zero, so a name with no stored entry is treated as new; with debug
    /// set nothing is written. Any failure is swallowed unless failSilently is false.
    /// </summary>
    public RegistryStateStore(string? key, bool autoReset = false, bool failSilently = true, bool debug = false)
        : base(key, autoReset)
    {
        try
        {
            var first = DateTime.UtcNow;
            var last = first;
            int count = 0;
            Read(key, ref first, ref last, ref count);

            if (!debug)
            {
                if (Touch(first, last, count))
                    Write(key, GetCreatedUtc(), DateTime.UtcNow, GetAccessCount());
            }
        }
        catch
        {
            if (!failSilently)
                throw;
        }
    }

    public string? GetCustomData() => m_CustomData;
    public void SetCustomData(string? value) => m_CustomData = value;

    public void SaveState()
    {
        Write(GetName(), GetCreatedUtc(), GetLastAccessUtc(), GetAccessCount());
    }

    void Read(string? key, ref DateTime first, ref DateTime last, ref int count)
    {
        var os = Environment.OSVersion;
        // Interactive sessions on Windows NT 6 or later always use the current-user location;
        // other sessions try the classes-root location first.
        bool isInteractiveModernWindows =
            Environment.UserInteractive &&
            os.Platform == PlatformID.Win32NT &&
            os.Version.Major >= 6;

        if (!isInteractiveModernWindows)
        {
            try
            {
                // Creating and then deleting a subkey checks that the location is writable. If the
                // open returned null or either step fails, the catch closes any open key and the
                // current-user location below is used.
                m_RegistryRoot = Registry.ClassesRoot.OpenSubKey(StringTable4.airm(-661714080), writable: true);
                m_RegistryRoot.CreateSubKey(key);
                m_RegistryRoot.DeleteSubKey(key, false);

                m_CountValueName = StringTable4.airm(-661714052);
                m_FirstTimeValueName = StringTable4.airm(-661714162);
                m_LastTimeValueName = StringTable4.airm(-661714159);
                m_CustomDataValueName = StringTable4.airm(-661714141);
            }
            catch
            {
                if (m_RegistryRoot is not null)
                {
                    m_RegistryRoot.Close();
                    m_RegistryRoot = null;
                }
            }
        }

        if (m_RegistryRoot is null)
        {
            m_RegistryRoot = Registry.CurrentUser.OpenSubKey(StringTable4.airm(-661714121), writable: true);
            if (m_RegistryRoot is null)
                m_RegistryRoot = Registry.CurrentUser.CreateSubKey(StringTable4.airm(-661714121));

            // Each location has its own value names, so an entry written under one is not read
            // under the other.
            m_CountValueName = StringTable4.airm(-661713978);
            m_FirstTimeValueName = StringTable4.airm(-661713948);
            m_LastTimeValueName = StringTable4.airm(-661714032);
            m_CustomDataValueName = StringTable4.airm(-661713843);
        }

        // With no matching entry, the ref arguments keep their starting values, m_LicenseKey stays
        // null and the custom data is left unchanged.
        var licenseStorage = GetLicenseStorage(key);
        if (licenseStorage is not null)
        {
            m_LicenseKey = GetStorageName(licenseStorage);
            using (licenseStorage)
            {
                // The time and count subkeys are required, and OpenSubKey throws if one is absent.
                // The custom data subkey is optional, and when it is absent the custom data is set
                // to null.
                using (var temp = OpenSubKey(licenseStorage, m_FirstTimeValueName))
                    first = DecryptDateTime((byte[])temp.GetValue(null));

                using (var temp = OpenSubKey(licenseStorage, m_LastTimeValueName))
                    last = DecryptDateTime((byte[])temp.GetValue(null));

                using (var temp = OpenSubKey(licenseStorage, m_CountValueName))
                {
                    var data = DecryptString((byte[])temp.GetValue(null));
                    count = int.Parse(data, CultureInfo.InvariantCulture);
                }

                using (var temp = licenseStorage.OpenSubKey(m_CustomDataValueName, false))
                {
                    if (temp != null)
                    {
                        SetCustomData(DecryptString((byte[])temp.GetValue(null)));
                        return;
                    }

                    SetCustomData(null);
                }
            }
        }
    }

    static RegistryKey OpenSubKey(RegistryKey registryKey, string subkeyName)
    {
        return registryKey.OpenSubKey(subkeyName, false) ?? throw new InvalidOperationException(string.Format(StringTable4.airm(-661713883), subkeyName));
    }

    void Write(string? key, DateTime first, DateTime last, int count)
    {
        // The previous entry is deleted and a new name generated, so the entry's subkey name
        // changes on every write.
        if (m_RegistryRoot is not null && m_LicenseKey is not null)
            m_RegistryRoot.DeleteSubKeyTree(m_LicenseKey);

        m_LicenseKey = CreateUniqueKey();

        using var temp = m_RegistryRoot.CreateSubKey(m_LicenseKey);
        // Store the key in a binary-obfuscated form.
        temp.SetValue(null, EncryptString(key));

        using (var firstKey = temp.CreateSubKey(m_FirstTimeValueName))
        using (var lastKey = temp.CreateSubKey(m_LastTimeValueName))
        using (var countKey = temp.CreateSubKey(m_CountValueName))
        {
            firstKey.SetValue(null, EncryptDateTime(first));
            lastKey.SetValue(null, EncryptDateTime(last));
            countKey.SetValue(null, EncryptString(count.ToString(CultureInfo.InvariantCulture)));
        }

        // Custom data is written only when set; since the entry was just recreated, clearing it
        // removes the stored data.
        if (GetCustomData() is not null)
        {
            using (var temp2 = temp.CreateSubKey(m_CustomDataValueName))
                temp2.SetValue(null, EncryptString(GetCustomData()));
        }
    }

    /// <summary>
    /// The name argument is not used; the entry last found or written by this instance is removed.
    /// </summary>
    protected override void DeleteResource(string name)
    {
        if (m_RegistryRoot is not null && m_LicenseKey is not null)
        {
            m_RegistryRoot.DeleteSubKeyTree(m_LicenseKey);
            m_LicenseKey = null;
        }
    }

    protected override void OnDispose(bool explicitlyDisposing)
    {
        if (explicitlyDisposing && m_RegistryRoot is not null)
        {
            m_RegistryRoot.Close();
            m_RegistryRoot = null;
        }
    }

    RegistryKey? GetLicenseStorage(string? key)
    {
        // DES with a fixed key and IV gives the same bytes for the same name, which is what lets
        // the stored default value be matched here.
        var data = EncryptString(key);

        foreach (var subKeyName in m_RegistryRoot.GetSubKeyNames())
        {
            // Subkeys that cannot be opened or read are skipped. The matching key is returned
            // still open, and the caller disposes it.
            try
            {
                var subKey = m_RegistryRoot.OpenSubKey(subKeyName);
                var localData = subKey.GetValue(null);

                if (localData != null && localData is byte[] && CompareData(localData as byte[], data))
                    return subKey;
                subKey.Close();
            }
            catch { }
        }
        return null;
    }

    string GetStorageName(RegistryKey licenseStorage)
    {
        var name = licenseStorage.Name;
        // Keeps the text after the last separator; if the separator is absent, LastIndexOf gives
        // -1 and the whole name is kept.
        return name.Substring(name.LastIndexOf(StringTable4.airm(-662439353)) + 1);
    }

    bool HasLicenseStorageWith(RegistryKey licenseStorage, string name)
    {
        RegistryKey? testKey = null;
        try
        {
            testKey = licenseStorage.OpenSubKey(name);
            return testKey != null;
        }
        catch
        {
            // An open failure counts as an existing key, so CreateUniqueKey never picks a name it
            // could not check.
            return true;
        }
        finally
        {
            testKey?.Dispose();
        }
    }

    string CreateUniqueKey()
    {
        int maxCount = 0;
        while (true)
        {
            var temp1 = Guid.NewGuid();
            // The GUID text is upper-cased and its first character dropped before formatting. The
            // counter allows 101 candidates: the check passes for counts 0 through 100 and throws
            // on the 102nd pass.
            var temp2 = temp1.ToString().ToUpper();
            var value = string.Format(StringTable4.airm(-661713795), temp2.Substring(1));
            // Make sure the key is unused.
            if (maxCount++ > 100)
                throw new InvalidOperationException(StringTable4.airm(-661713906));
            if (!HasLicenseStorageWith(m_RegistryRoot, value))
                return value;
        }
    }

    #region data access

    byte[] EncryptString(string? value)
    {
        var desprovider = new DESCryptoServiceProvider();
        desprovider.Key = s_Key;
        desprovider.IV = s_IV;
        var data = Encoding.UTF8.GetBytes(value);
        var encryptor = desprovider.CreateEncryptor();
        var encryptedData = encryptor.TransformFinalBlock(data, 0, data.Length);
        return encryptedData;
    }

    string DecryptString(byte[]? encryptedData)
    {
        var desprovider = new DESCryptoServiceProvider();
        desprovider.Key = s_Key;
        desprovider.IV = s_IV;
        var decryptor = desprovider.CreateDecryptor();
        var decryptedData = decryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
        var decryptedText = Encoding.UTF8.GetString(decryptedData);
        return decryptedText;
    }

    byte[] EncryptDateTime(DateTime value)
    {
        // Dates are written with invariant formatting behind a prefix from the string table.
        var valueString = StringTable4.airm(-661713701) + value.ToString(CultureInfo.InvariantCulture);
        return EncryptString(valueString);
    }

    DateTime DecryptDateTime(byte[]? data)
    {
        var textData = DecryptString(data);
        var culture = CultureInfo.CurrentCulture;
        // Text starting with 'I' is parsed with the invariant culture after that character is
        // removed. Other text is parsed with the current culture, and empty text makes the index
        // throw.
        if (textData[0] == 'I') // Invariant
        {
            textData = textData.Substring(1);
            culture = CultureInfo.InvariantCulture;
        }
        return DateTime.Parse(textData, culture);
    }

    bool CompareData(byte[]? data1, byte[]? data2)
    {
        if (data1 == data2)
            return true;

        if (data1 == null || data2 == null)
            return false;

        if (data1.Length != data2.Length)
            return false;

        for (var i = 0; i < data1.Length; i++)
            if (data1[i] != data2[i])
                return false;

        return true;
    }

    /// <summary>
    /// DES uses an 8-byte key and an 8-byte IV; keeping both fixed lets GetLicenseStorage match
    /// entries by their ciphertext.
    /// </summary>
    static byte[] s_Key = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 }; // placeholder
    static byte[] s_IV = { 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01 }; // placeholder

    #endregion

    /// <summary>
    /// Subkey name of the current entry under m_RegistryRoot, or null when none is known.
    /// </summary>
    string? m_LicenseKey;
    RegistryKey? m_RegistryRoot;
    /// <summary>
    /// Read assigns the value names according to the registry location it chose.
    /// </summary>
    string m_CountValueName = null!;
    string m_FirstTimeValueName = null!;
    string m_LastTimeValueName = null!;
    string m_CustomDataValueName = null!;
    string? m_CustomData;
}
