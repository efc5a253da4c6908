using System;
using System.Diagnostics.CodeAnalysis;

namespace Talrono.Evsatia.NET.FileSwarm
{
    /// <summary>
    /// Specifies options for a file swarm operation.
    /// </summary>
    public sealed class FileSwarmOperationOptions
    {
        /// <summary>
        /// Gets or sets a value that limits the number of processed files.
        /// The default value of 0 is treated as infinity.
        /// </summary>
        public int FileCountLimit { get; init; }

        /// <summary>
        /// Gets or sets a value indicating whether a file swarm must automatically be cleared after a successful operation.
        /// The default is <c>True</c>.
        /// </summary>
        public bool AutoClear { get; init; } = true;

        /// <summary>
        /// Gets or sets a custom action that overrides the default behavior of processing files within a file swarm.
        /// The custom action receives a full file path as an argument.
        /// </summary>
        public Action<string>? CustomAction { get; init; }
    }
}
