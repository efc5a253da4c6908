using System;

#nullable enable

namespace Talrono.Evsatia.NET.Configuration.Settings
{
    /// <summary>
    /// Represents traits settings.
    /// </summary>
    public interface ITraitsSettings : IConcurrentSettings
    {
        /// <summary>
        /// Gets or sets the programming language hint.
        /// </summary>
        public string ProgrammingLanguage { get; set; }

        /// <summary>
        /// Gets or sets the deployment identifier.
        /// </summary>
        public Guid DeploymentId { get; set; }
    }
}
