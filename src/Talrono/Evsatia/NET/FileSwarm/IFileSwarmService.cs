using System.Diagnostics.CodeAnalysis;

namespace Talrono.Evsatia.NET.FileSwarm
{
    /// <summary>
    /// Provides a service that allows filesystem-based inter-process communication.
    /// </summary>
    public interface IFileSwarmService
    {
        /// <summary>
        /// Opens a file swarm.
        /// </summary>
        /// <param name="fileSwarmID">A unique file swarm identifier.</param>
        /// <returns>The opened file swarm.</returns>
        IFileSwarm OpenFileSwarm(string fileSwarmID);
    }
}
