using System;
using System.Runtime.InteropServices;

namespace Talrono.Evsatia.NET.Deployment.Prerequisites
{
    static class NativeMethods
    {
        /// <summary>
        /// Windows API calls; callers check the platform first.
        /// </summary>
        public static class Windows
        {
            [Flags]
            public enum BaseSearchPathFlags : uint
            {
                Safe = 0x00000001,
                Permanent = 0x00008000,
            }

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool SetDllDirectory(string lpPathName);

            [DllImport("kernel32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool SetSearchPathMode(BaseSearchPathFlags flags);
        }
    }
}
