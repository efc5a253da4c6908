using System;

namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Specifies formatting options for the loader of <see cref="JsonDocument"/> entities.
    /// </summary>
    [Flags]
    public enum JsonLoadOptions
    {
        /// <summary>
        /// Indicates that the result of <see cref="JsonDocument.ToString()"/> method
        /// should not preserve whitespace characters of the original JSON.
        /// This is the default behavior.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Preserves whitespace characters of the original JSON.
        /// This enables fidelity style <see cref="JsonDocument.ToString()"/> method.
        /// </summary>
        PreserveWhitespace = 0x1,

        /// <summary>
        /// Sets line information for JSON nodes created by the loader.
        /// </summary>
        SetLineInfo = 0x2
    }
}
