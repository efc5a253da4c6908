using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace Talrono.FX.Diagnostics
{
    partial class ProcessExtensions
    {
        /// <summary>
        /// Gets the parent of a process, or null when it has none, it has exited or it can't be read.
        /// </summary>
        static Process TryGetParentProcess(Process process)
        {
            int parentId = TryGetParentProcessId(process.Id);
            if (parentId <= 0)
                return null;

            try
            {
                var parent = Process.GetProcessById(parentId);
                // A parent that started after the child is a process that reused the parent's id.
                if (parent.StartTime > process.StartTime)
                    return null;
                return parent;
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return null;
            }
        }

        static int TryGetParentProcessId(int processId)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                using var process = Process.GetProcessById(processId);
                var info = default(ProcessBasicInformation);
                int status = NtQueryInformationProcess(process.Handle, 0, ref info, Marshal.SizeOf(info), out _);
                return status == 0 ? info.InheritedFromUniqueProcessId.ToInt32() : 0;
            }

            // /proc/<pid>/stat: "pid (comm) state ppid ..."; comm may hold spaces, so the fields
            // are read after its closing parenthesis.
            string path = "/proc/" + processId.ToString(CultureInfo.InvariantCulture) + "/stat";
            if (!File.Exists(path))
                return 0;
            string stat = File.ReadAllText(path);
            string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
            return int.Parse(fields[1], CultureInfo.InvariantCulture);
        }

        [StructLayout(LayoutKind.Sequential)]
        struct ProcessBasicInformation
        {
            public IntPtr ExitStatus;
            public IntPtr PebBaseAddress;
            public IntPtr AffinityMask;
            public IntPtr BasePriority;
            public IntPtr UniqueProcessId;
            public IntPtr InheritedFromUniqueProcessId;
        }

        [DllImport("ntdll.dll")]
        static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);
    }
}
