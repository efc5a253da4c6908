using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using SELVARIA.Configuration.SettingsProviders;

namespace SELVARIA.Deployment.Updating.Properties
{
    [SettingsProvider(typeof(AssemblySettingsProvider))]
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.12.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance;

        static Settings()
        {
            defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());
            AssemblySettingsProvider.Use();
        }

        public static Settings GetInstance()
        {
            return defaultInstance;
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        public DateTime LastUpdateCheckTime
        {
            get
            {
                return (DateTime)this["LastUpdateCheckTime"];
            }
            set
            {
                this["LastUpdateCheckTime"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool CallUpgrade
        {
            get
            {
                return (bool)this["CallUpgrade"];
            }
            set
            {
                this["CallUpgrade"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("00:00:00")]
        public TimeSpan RemindTimeout
        {
            get
            {
                return (TimeSpan)this["RemindTimeout"];
            }
            set
            {
                this["RemindTimeout"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool UpdateAvailable
        {
            get
            {
                return (bool)this["UpdateAvailable"];
            }
            set
            {
                this["UpdateAvailable"] = value;
            }
        }
    }
}
