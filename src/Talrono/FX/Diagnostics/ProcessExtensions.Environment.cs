using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Talrono.FX.Diagnostics
{
    public static partial class ProcessExtensions
    {
        /// <summary>
        /// The environment variables of another running process. Read from <c>/proc</c> on Linux;
        /// elsewhere this throws <see cref="PlatformNotSupportedException"/>, as it does when the
        /// process may not be inspected.
        /// </summary>
        public static StringDictionary ReadEnvironmentVariables(this Process process)
        {
            if (process == null)
                throw new ArgumentNullException(nameof(process));
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                throw new PlatformNotSupportedException();

            var result = new StringDictionary();
            var data = File.ReadAllBytes("/proc/" + process.Id + "/environ");
            foreach (var entry in Encoding.UTF8.GetString(data).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = entry.IndexOf('=');
                if (separator > 0)
                    result[entry.Substring(0, separator)] = entry.Substring(separator + 1);
            }
            return result;
        }
    }
}
