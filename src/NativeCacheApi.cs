using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// The native assembly-name object of the Windows assembly cache (fusion's IAssemblyName). The
/// slots before the two that are called are declared so that the vtable order holds.
/// </summary>
[ComImport]
[Guid("CD193BC0-B4BC-11D2-9833-00C04FC31D2E")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
interface NativeCacheApi
{
    [PreserveSig]
    int SetProperty(uint propertyId, IntPtr property, uint size);

    [PreserveSig]
    int GetProperty(uint propertyId, IntPtr property, ref uint size);

    [PreserveSig]
    int FinalizeName();

    [PreserveSig]
    int GetDisplayName([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder displayName, ref uint length, uint displayFlags);
}
