#nullable enable

namespace Talrono.Evsatia.NET.Configuration.Settings
{
    /// <summary>
    /// Represents project settings.
    /// </summary>
    public interface IProjectSettings : ISettings
    {
        /// <summary>
        /// The obfuscation mode.
        /// </summary>
        int ProjectObfuscationMode { get; set; }

        /// <summary>
        /// The project integration mode.
        /// </summary>
        string ProjectIntegrationMode { get; set; }
    }
}
