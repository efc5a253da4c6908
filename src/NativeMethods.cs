using System.Runtime.InteropServices;
using System.Text;

internal static partial class NativeMethods
{
    #region Win32 API

    /// <summary>
    /// Broadcast helper; lParam is a string so callers can pass a setting name with the message,
    /// and the timeout keeps a hung window from blocking the caller.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "SendMessageTimeout", SetLastError = true)]
    public static extern nint SendMessageTimeout(
        nint hWnd,
        int cb,
        nint wParam,
        string? lParam,
        uint wFlags,
        uint uTimeout,
        nint dwExtra);

    /// <summary>
    /// Returns a Windows error code rather than throwing, because PreserveSig keeps the raw result;
    /// callers must check it for zero.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiSourceListAddSource", CharSet = CharSet.Unicode)]
    [PreserveSig]
    public static extern int MsiAddSource(string product, string userName, int reserved, string source);

    #endregion

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct Win32FindData
    {
        public uint FileAttributes;
        public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime;
        public uint FileSizeHigh;
        public uint FileSizeLow;
        public uint Reserved0;
        public uint Reserved1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string FileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
        public string AlternateFileName;
    }

    /// <summary>
    /// Method order must match the native vtable exactly; reordering or removing any member shifts
    /// every later call to the wrong slot.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("000214F9-0000-0000-C000-000000000046")]
    public interface IShellLinkNative
    {
        /// <summary>
        /// The StringBuilder capacity must be at least maxPath, or the native side may write past
        /// the buffer.
        /// </summary>
        void GetPath(
            [MarshalAs(UnmanagedType.LPWStr), Out]
            StringBuilder file,
            int maxPath,
            out Win32FindData findData,
            int flags);

        void GetIDList(out nint idList);

        void SetIDList(nint idList);

        void GetDescription(
            [MarshalAs(UnmanagedType.LPWStr), Out]
            StringBuilder name,
            int maxName);

        void SetDescription(
            [MarshalAs(UnmanagedType.LPWStr)]
            string name);

        void GetWorkingDirectory(
            [MarshalAs(UnmanagedType.LPWStr), Out]
            StringBuilder directory,
            int maxPath);

        void SetWorkingDirectory(
            [MarshalAs(UnmanagedType.LPWStr)]
            string directory);

        void GetArguments(
            [MarshalAs(UnmanagedType.LPWStr), Out]
            StringBuilder arguments,
            int maxPath);

        void SetArguments(
            [MarshalAs(UnmanagedType.LPWStr)]
            string arguments);

        void GetHotkey(out short hotkey);

        void SetHotkey(short hotkey);

        void GetShowCmd(out int showCmd);

        void SetShowCmd(int showCmd);

        void GetIconLocation(
            [MarshalAs(UnmanagedType.LPWStr), Out]
            StringBuilder iconPath,
            int maxIconPath,
            out int iconIndex);

        void SetIconLocation(
            [MarshalAs(UnmanagedType.LPWStr)]
            string iconPath,
            int iconIndex);

        void SetRelativePath(
            [MarshalAs(UnmanagedType.LPWStr)]
            string relativePath,
            int reserved);

        void Resolve(
            nint hwnd,
            int flags);

        /// <summary>
        /// Declared last to keep vtable order; it sits after Resolve in the native layout.
        /// </summary>
        void SetLinkPath(
            [MarshalAs(UnmanagedType.LPWStr)]
            string file);
    }
}
