using System;
using System.Text;
using System.Configuration;

#nullable enable

namespace Talrono.Evsatia.NET.Configuration.Settings
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.5.0.0")]
    [global::System.Configuration.SettingsProviderAttribute(typeof(ProductSettingsProvider))]
    sealed class General :
        global::System.Configuration.ApplicationSettingsBase,
        IGeneralSettings, IUpgradeableSettings
    {
        static General instance = (General)global::System.Configuration.ApplicationSettingsBase.Synchronized(new General());

        static General()
        {
            ProductSettingsProvider.Use();
        }

        #region Upgrade
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CallUpgrade
        {
            get
            {
                return ((bool)(this["CallUpgrade"]));
            }
            set
            {
                this["CallUpgrade"] = value;
            }
        }
        bool upgraded;

        public bool Upgraded
        {
            get
            {
                return upgraded;
            }
            set
            {
                upgraded = value;
            }
        }
        #endregion

        #region IConcurrentSettings Members
        /// <summary>
        /// Acquires an application-wide settings lock.
        /// </summary>
        public IDisposable AcquireLock() => InstanceLockProvider.AcquireScopedLock(StringTable.GetString(1667136298));

        public void InvalidateCache()
        {
            instance = (General)global::System.Configuration.ApplicationSettingsBase.Synchronized(new General());
        }

        public void Save(bool processSafe) => SettingsSaver.SaveSettings(this, processSafe);
        #endregion

        #region ISettings Members

        void ISettings.Reload()
        {
            Reload();
        }

        #endregion

        #region IUpgradeableSettings Members
        /// <summary>
        /// Called once the settings have been upgraded.
        /// </summary>
        public void PostUpgrade()
        {
        }
        #endregion

        #region Members
        /// <summary>
        /// Gets singleton instance.
        /// </summary>
        public static General GetInstance() => instance;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ObfuscationGloballyDisabled
        {
            get
            {
                return ((bool)(this["ObfuscationGloballyDisabled"]));
            }
            set
            {
                this["ObfuscationGloballyDisabled"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Day
        {
            get
            {
                return ((int)(this["Day"]));
            }
            set
            {
                this["Day"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2020-01-01")]
        public System.DateTime CacheTime
        {
            get
            {
                return ((System.DateTime)(this["CacheTime"]));
            }
            set
            {
                this["CacheTime"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Priority
        {
            get
            {
                return ((int)(this["Priority"]));
            }
            set
            {
                this["Priority"] = value;
            }
        }
        #endregion
    }
}
