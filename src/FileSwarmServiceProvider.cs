using System.ComponentModel.Composition;
using Talrono.Evsatia.NET.FileSwarm;

#nullable enable
/// <summary>
/// Provides a service that allows filesystem-based inter-process communication.
/// </summary>
[Export(typeof(IFileSwarmService))]
sealed class FileSwarmServiceProvider
    : IFileSwarmService
{
    /// <summary>
    /// Each call opens a fresh store; instances with the same ID share state only through the file
    /// and its lock.
    /// </summary>
    public IFileSwarm OpenFileSwarm(string fileSwarmID) => new SwarmFileStore(fileSwarmID);
}
