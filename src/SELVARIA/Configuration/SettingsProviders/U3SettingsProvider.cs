using System;
using System.Collections.Specialized;
using System.Collections.Concurrent;
using System.Configuration;
using System.Security;
using Talrono.FX;

namespace SELVARIA.Configuration.SettingsProviders
{
    /// <summary>
    /// Provides data storage and retrieval for an application's settings that is relocatable and portable.
    /// The settings are stored in the "Data" folder in the application base directory.
    /// </summary>
    /// <remarks>
    /// This settings provider is used on the U3 platform.
    /// The portable application does not have a write access to any of its directories so
    /// settings storage has a separate folder to go.
    /// </remarks>
    public class U3SettingsProvider : PortableSettingsProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="U3SettingsProvider"/> class.
        /// </summary>
        public U3SettingsProvider()
        {
        }

        /// <summary>
        /// Initializes the provider.
        /// </summary>
        /// <param name="config"></param>
        public override void Initialize(string? name, NameValueCollection? config)
        {
            // Set before the base call, so this name wins over the PortableSettingsProvider
            // default.
            if (string.IsNullOrEmpty(name))
                name = "U3SettingsProvider";

            base.Initialize(name, config);
        }

        public override string GetSettingsDirectoryPath()
        {
            string? path = null;

            // Reading the variable can throw SecurityException under partial trust, which is
            // treated the same as the variable being absent.
            try
            {
                path = Environment.GetEnvironmentVariable(U3HostEnvironmentVariables.UserDataFolder);
            }
            catch (SecurityException)
            {
            }

            // An empty value is not null, so it is used as is and does not fall back.
            if (path is null)
                path = base.GetSettingsDirectoryPath();

            return path;
        }

        /// <summary>
        /// Activates the provider.
        /// </summary>
        public static new void Use()
        {
        }
    }
}
