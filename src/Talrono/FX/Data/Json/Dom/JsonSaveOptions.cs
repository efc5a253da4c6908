using System;

namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Specifies formatting options for <see cref="JsonWriter"/> and similar entities.
    /// </summary>
    [Flags]
    public enum JsonSaveOptions
    {
        /// <summary>
        /// Indicates that the <see cref="JsonWriter"/> or similar entity should format its output.
        /// This is the default behavior.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Indicates that the <see cref="JsonWriter"/> or similar entity should not format its output.
        /// </summary>
        DisableFormatting = 0x1
    }
}
