using System;

#nullable enable

namespace Talrono.Evsatia.NET.Configuration.Settings
{
    /// <summary>
    /// Represents a concurrent access to settings.
    /// </summary>
    public interface IConcurrentSettings : ISettings
    {
        /// <summary>
        /// Acquires an application-wide settings lock.
        /// </summary>
        IDisposable AcquireLock();
    }
}
