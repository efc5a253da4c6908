/*
 * Declares Win32 kernel32 entry points for reading and writing module resources. Reading goes
 * LoadLibraryEx, FindResource, LoadResource, then LockResource; SizeofResource gives the byte
 * length, and FreeLibrary releases the module. Writing gets a handle from BeginUpdateResource,
 * makes UpdateResource calls, then calls EndUpdateResource to commit or discard.
 */
using System.Runtime.InteropServices;

static class NativeResourceMethods
{
    /// <summary>
    /// SetLastError lets callers read the failure code via Marshal.GetLastWin32Error after a zero
    /// or false result.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "LoadLibraryExW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern nint LoadLibraryEx(string fileName, nint file, int flags);

    [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
    public static extern bool FreeLibrary(nint module);

    /// <summary>
    /// The callback runs once per resource name until it returns false.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "EnumResourceNamesW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool EnumResourceNames(nint module, nint type, EnumResourceNameCallback callback, nint param);

    [DllImport("kernel32.dll", EntryPoint = "FindResourceW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern nint FindResource(nint module, nint name, nint type);

    /// <summary>
    /// The returned pointer stays usable only while the module remains loaded.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "LockResource", SetLastError = true)]
    public static extern nint LockResource(nint resourceData);

    [DllImport("kernel32.dll", EntryPoint = "LoadResource", SetLastError = true)]
    public static extern nint LoadResource(nint module, nint resourceInfo);

    [DllImport("kernel32.dll", EntryPoint = "SizeofResource", SetLastError = true)]
    public static extern int SizeofResource(nint module, nint resourceInfo);

    [DllImport("kernel32.dll", EntryPoint = "BeginUpdateResourceW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern nint BeginUpdateResource(string fileName, bool deleteExistingResources);

    [DllImport("kernel32.dll", EntryPoint = "UpdateResourceW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool UpdateResource(nint update, nint type, nint name, ushort language, byte[] data, int size);

    [DllImport("kernel32.dll", EntryPoint = "EndUpdateResourceW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool EndUpdateResource(nint update, bool discard);

    /// <summary>
    /// Callers must keep the delegate referenced throughout EnumResourceNames so it is not garbage
    /// collected.
    /// </summary>
    public delegate bool EnumResourceNameCallback(nint module, nint type, nint name, nint param);
}
