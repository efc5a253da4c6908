using System;
using System.Text;
using System.Configuration;

#nullable enable

namespace Talrono.Evsatia.NET.Configuration.Settings
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.2.0.0")]
    [global::System.Configuration.SettingsProviderAttribute(typeof(ProductSettingsProvider))]
    [global::System.Configuration.SettingsManageability(global::System.Configuration.SettingsManageability.Roaming)]
    sealed class Credentials :
        global::System.Configuration.ApplicationSettingsBase,
        ICredentialsSettings, IUpgradeableSettings
    {
        static Credentials instance = (Credentials)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Credentials());

        static Credentials()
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
        public IDisposable AcquireLock() => InstanceLockProvider.AcquireScopedLock(StringTable.GetString(1667136321));

        public void InvalidateCache()
        {
            instance = (Credentials)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Credentials());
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

        /// <summary>
        /// Gets singleton instance.
        /// </summary>
        public static Credentials GetInstance() => instance;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string StackTracePasswords
        {
            get
            {
                return ((string)(this["StackTracePasswords"]));
            }
            set
            {
                this["StackTracePasswords"] = value;
            }
        }
    }
}
