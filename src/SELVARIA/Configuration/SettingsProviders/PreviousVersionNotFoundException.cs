using System;

namespace SELVARIA.Configuration.SettingsProviders
{
    /// <summary>
    /// Occurs when the <see cref="XmlSettingsProviderBase.GetPreviousVersion"/> method cannot find the previous version of the application settings.
    /// </summary>
    /// <remarks>
    /// This exception is considered as an internal settings provider exception is not supposed to leak to the calling code.
    /// </remarks>
    public class PreviousVersionNotFoundException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PreviousVersionNotFoundException"/> class.
        /// </summary>
        public PreviousVersionNotFoundException()
        {
        }
    }
}
