using System;
using System.Text;
using System.Configuration;

#nullable enable

namespace Talrono.Evsatia.NET.Configuration.Settings
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.12.0.0")]
    [global::System.Configuration.SettingsProviderAttribute(typeof(ProductSettingsProvider))]
    [global::System.Configuration.SettingsManageability(global::System.Configuration.SettingsManageability.Roaming)]
    sealed class Traits :
        global::System.Configuration.ApplicationSettingsBase,
        ITraitsSettings, IUpgradeableSettings
    {
        static Traits instance = (Traits)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Traits());

        static Traits()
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
        public IDisposable AcquireLock() => InstanceLockProvider.AcquireScopedLock(StringTable.GetString(1667136240));

        public void InvalidateCache()
        {
            instance = (Traits)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Traits());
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
        public static Traits GetInstance() => instance;

        #region Members

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProgrammingLanguage
        {
            get
            {
                return ((string)(this["ProgrammingLanguage"]));
            }
            set
            {
                this["ProgrammingLanguage"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public System.Guid DeploymentId
        {
            get
            {
                return ((global::System.Guid)(this["DeploymentId"]));
            }
            set
            {
                this["DeploymentId"] = value;
            }
        }
        #endregion
    }
}
