#nullable enable

namespace Talrono.Evsatia.NET.Configuration.Settings
{
    /// <summary>
    /// Represents settings.
    /// </summary>
    public interface ISettings
    {
        void Reload();

        /// <summary>
        /// Saves any changes you have made to the settings values.
        /// </summary>
        void Save();

        /// <summary>
        /// When processSafe is true, the save runs under the settings lock.
        /// </summary>
        void Save(bool processSafe);

        void InvalidateCache();
    }
}
