using System.Diagnostics.CodeAnalysis;

namespace Talrono.Evsatia.NET.FileSwarm
{
    /// <summary>
    /// Represents a file swarm.
    /// Users of a file swarm share a custom-format table of files via cooperative file locking.
    /// </summary>
    public interface IFileSwarm
    {
        /// <summary>
        /// Appends a file to a file swarm.
        /// </summary>
        /// <param name="filePath"></param>
        void AttachFile(string filePath);

        /// <summary>
        /// Removes a file from a file swarm.
        /// </summary>
        /// <param name="filePath"></param>
        void DetachFile(string filePath);

        /// <summary>
        /// Gets a value indicating whether a file swarm has associated files.
        /// </summary>
        bool HasFiles { get; }

        /// <summary>
        /// Clears a file swarm.
        /// </summary>
        void Clear();

        /// <summary>
        /// Touches all files within a file swarm.
        /// </summary>
        /// <param name="options">
        /// A set of options affecting this file swarm operation or <c>null</c> to use the default settings.
        /// </param>
        void TouchFiles(FileSwarmOperationOptions? options = null);

        /// <summary>
        /// Gets a storage size needed for a file swarm, in bytes.
        /// </summary>
        long StorageSize { get; }
    }
}
