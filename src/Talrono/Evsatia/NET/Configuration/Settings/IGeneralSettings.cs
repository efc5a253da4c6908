using System;

#nullable enable

namespace Talrono.Evsatia.NET.Configuration.Settings
{
    /// <summary>
    /// Represents general settings.
    /// </summary>
    public interface IGeneralSettings : ISettings
    {
        /// <summary>
        /// Indicates whether obfuscation process is globally disabled.
        /// </summary>
        bool ObfuscationGloballyDisabled { get; set; }

        /// <summary>
        /// The day counter.
        /// </summary>
        int Day { get; set; }

        /// <summary>
        /// The cache time.
        /// </summary>
        DateTime CacheTime { get; set; }

        /// <summary>
        /// The obfuscation process execution priority.
        /// </summary>
        int Priority { get; set; }
    }
}
