/*
 * Reads identity properties of one assembly name held in a NativeCacheApi object and turns them
 * into managed strings, numbers and bytes. Most wrappers call that object twice. The first call
 * passes no buffer to learn the size, and the second fills a buffer of that size. GetFullName also
 * creates an IAssemblyCache through CreateAssemblyCache and queries it with the display string
 * from GetCachePath.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

sealed class AssemblyCache
{
    /// <summary>
    /// The native object that every wrapper reads from; the constructor sets it and nothing
    /// replaces it afterwards.
    /// </summary>
    NativeCacheApi m_AssemblyName;

    /// <summary>
    /// Native export called only by GetFullName, which gets a new cache interface on each call; the
    /// reserved argument is passed as 0.
    /// </summary>
    [DllImport("fusion.dll", EntryPoint = "CreateAssemblyCache", CharSet = CharSet.Auto)]
    static extern int CreateAssemblyCache(out IAssemblyCache ppAsmCache, uint dwReserved);

    internal AssemblyCache(NativeCacheApi assemblyName) =>
        m_AssemblyName = assemblyName;

    #region Wrappers

    internal string GetName() => GetString(3);

    /// <summary>
    /// Each part comes from its own property, 4 to 7. A ushort always widens to a non-negative int,
    /// so the Version constructor never sees a negative component.
    /// </summary>
    internal Version GetVersion()
    {
        var major = GetUInt16(4);
        var minor = GetUInt16(5);
        var build = GetUInt16(6);
        var revision = GetUInt16(7);
        return new Version(major, minor, build, revision);
    }

    internal string GetCultureName() => GetString(8);

    internal byte[] GetPublicKey() => GetByteArray(0);

    /// <summary>
    /// Flag value 167 is passed to both calls, so the probed size and the filled text describe the
    /// same display format. A size of zero returns an empty string without a second call.
    /// </summary>
    internal string GetCachePath()
    {
        uint cch = 0;

        // Probe the buffer size.
        m_AssemblyName.GetDisplayName(null, ref cch, 167);

        if (cch == 0)
            return string.Empty;

        var buffer = new StringBuilder((int)cch);
        m_AssemblyName.GetDisplayName(buffer, ref cch, 167);
        return buffer.ToString();
    }

    internal string GetLocation() => GetString(13);

    public override string ToString() => GetCachePath();

    /// <summary>
    /// The query runs twice. The first, with Name left null, only learns NameLength. Name is then
    /// set to that many null characters so the second query has room to write into. A null cache,
    /// or a Size set to 0 by the first query, yields null. Both queries rebuild the key string
    /// through GetCachePath.
    /// </summary>
    internal string GetFullName()
    {
        IAssemblyCache fuCache;
        CreateAssemblyCache(out fuCache, 0);
        if (fuCache == null)
            return null;

        AssemblyInfo publishInfo;
        publishInfo = new AssemblyInfo();
        // Size must hold the marshaled size of the struct before the query is made.
        publishInfo.Size = (uint)Marshal.SizeOf(typeof(AssemblyInfo));
        fuCache.QueryAssemblyInfo(3, GetCachePath(), ref publishInfo);
        if (publishInfo.Size == 0)
            return null;

        publishInfo.Name = new string('\0', (int)publishInfo.NameLength);

        fuCache.QueryAssemblyInfo(3, GetCachePath(), ref publishInfo);

        return publishInfo.Name;
    }

    #endregion

    #region Wrapper methods

    /// <summary>
    /// A size of zero or above 32 767 returns an empty string without allocating. cch is passed
    /// straight to AllocHGlobal as a byte count, and the text is read as UTF-16 up to its first
    /// null character.
    /// </summary>
    string GetString(uint propertyId)
    {
        uint cch = 0;

        // Probe the buffer size.
        m_AssemblyName.GetProperty(propertyId, IntPtr.Zero, ref cch);

        if (cch == 0 || cch > 32_767)
            return string.Empty;

        nint buffer = Marshal.AllocHGlobal((int)cch);
        m_AssemblyName.GetProperty(propertyId, buffer, ref cch);

        string value = Marshal.PtrToStringUni(buffer);
        Marshal.FreeHGlobal(buffer);
        return value;
    }

    /// <summary>
    /// Reads two bytes and reinterprets them as unsigned, so a stored 0xFFFF comes back as 65535
    /// rather than -1.
    /// </summary>
    ushort GetUInt16(uint propertyId)
    {
        uint cb = 0;

        // Probe the buffer size.
        m_AssemblyName.GetProperty(propertyId, IntPtr.Zero, ref cb);

        nint buffer = Marshal.AllocHGlobal((int)cb);
        m_AssemblyName.GetProperty(propertyId, buffer, ref cb);

        ushort value = (ushort)Marshal.ReadInt16(buffer);
        Marshal.FreeHGlobal(buffer);
        return value;
    }

    /// <summary>
    /// The returned array has exactly the size reported by the second call, so a property of zero
    /// bytes gives an empty array.
    /// </summary>
    byte[] GetByteArray(uint propertyId)
    {
        uint cb = 0;

        // Probe the buffer size.
        m_AssemblyName.GetProperty(propertyId, IntPtr.Zero, ref cb);

        nint buffer = Marshal.AllocHGlobal((int)cb);
        m_AssemblyName.GetProperty(propertyId, buffer, ref cb);

        byte[] result = new byte[cb];
        Marshal.Copy(buffer, result, 0, (int)cb);
        Marshal.FreeHGlobal(buffer);
        return result;
    }

    #endregion

    #region Nested Types

    /// <summary>
    /// The struct is passed by ref to QueryAssemblyInfo and marshaled field by field, so the field
    /// order must stay as it is. Name is marshaled as a pointer to a wide-character string.
    /// </summary>
    struct AssemblyInfo
    {
        public uint Size;
        public uint Flags;
        public ulong Reserved;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Name;

        public uint NameLength;
    }

    /// <summary>
    /// As an IUnknown-based COM import, member order fixes the vtable slots, so methods must not be
    /// reordered or removed. PreserveSig makes each method return its HRESULT as an int instead of
    /// throwing.
    /// </summary>
    [ComImport]
    [Guid("E707DCDE-D1CD-11D2-BAB9-00C04F8ECEAE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IAssemblyCache
    {
        [PreserveSig]
        int InstallAssembly(
            uint dwFlags,
            [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName,
            nint pRefData,
            int pulDisposition);

        [PreserveSig]
        int QueryAssemblyInfo(
            uint dwFlags,
            [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName,
            ref AssemblyInfo pAsmInfo);

        [PreserveSig]
        int EnumerateAssemblies(
            uint dwFlags,
            nint pvReserved,
            out object ppAsmItem,
            [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName);

        [PreserveSig]
        int GetAssemblyPath(out object ppAsmScavenger);

        [PreserveSig]
        int UninstallAssembly(
            uint dwFlags,
            [MarshalAs(UnmanagedType.LPWStr)] string pszManifestFilePath,
            nint pRefData);
    }

    #endregion
}
