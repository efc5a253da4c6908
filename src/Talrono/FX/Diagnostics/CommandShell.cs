using System.Collections.Generic;

namespace Talrono.FX.Diagnostics
{
    /// <summary>
    /// What a command shell would find for a command name.
    /// </summary>
    public static class CommandShell
    {
        /// <summary>
        /// The executables of that name on the search path, in search order, as the shell's
        /// <c>where</c>/<c>which</c> lists them.
        /// </summary>
        public static IEnumerable<string> Where(string name) => FileSearch.SearchExecutable(name);
    }
}
