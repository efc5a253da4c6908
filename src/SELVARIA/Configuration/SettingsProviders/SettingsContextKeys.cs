namespace SELVARIA.Configuration.SettingsProviders
{
    /// <summary>
    /// Keys of a <see cref="System.Configuration.SettingsContext"/> that the settings providers read.
    /// </summary>
    public static class SettingsContextKeys
    {
        /// <summary>
        /// The type of the settings class; <see cref="System.Configuration.ApplicationSettingsBase"/> sets it.
        /// </summary>
        public const string SettingsType = "SettingsClassType";

        /// <summary>
        /// The assembly that owns the settings, where it is not the settings type's own.
        /// </summary>
        public const string SettingsAssembly = "SettingsAssembly";

        /// <summary>
        /// The path of the XML element that holds the values.
        /// </summary>
        public const string PropertyPath = "PropertyPath";

        /// <summary>
        /// A further element under <see cref="PropertyPath"/>.
        /// </summary>
        public const string CollapsedPropertyPath = "CollapsedPropertyPath";

        /// <summary>
        /// Present while the values of the previous version are read.
        /// </summary>
        public const string LoadPreviousVersion = "LoadPreviousVersion";
    }
}
