using Microsoft.Win32;
using RA = System.Runtime.InteropServices.Architecture;

static partial class FrameworkDetection
{
    /// <summary>
    /// View picks the 32-bit or 64-bit registry view, and it has to match Architecture, or the
    /// subkey is read from the wrong node.
    /// </summary>
    readonly struct RegistryTarget
    {
        /// <summary>
        /// Architecture.
        /// </summary>
        public RA Architecture { get; init; }

        /// <summary>
        /// The subkey to query.
        /// </summary>
        public string Subkey { get; init; }

        public RegistryView View { get; init; }
    }
}
