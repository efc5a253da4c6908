using System;
using System.Text;
using System.Configuration;

#nullable enable

namespace Talrono.Evsatia.NET.Configuration.Settings
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.2.0.0")]
    [global::System.Configuration.SettingsProviderAttribute(typeof(ProductSettingsProvider))]
    [global::System.Configuration.SettingsManageability(global::System.Configuration.SettingsManageability.Roaming)]
    sealed class Project :
        global::System.Configuration.ApplicationSettingsBase,
        IProjectSettings, IUpgradeableSettings
    {
        static Project instance = (Project)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Project());

        static Project()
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
        public IDisposable AcquireLock() => InstanceLockProvider.AcquireScopedLock(StringTable.GetString(1667136093));

        public void InvalidateCache()
        {
            instance = (Project)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Project());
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
        public static Project GetInstance() => instance;

        #region Members

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ProjectObfuscationMode
        {
            get
            {
                return ((int)(this["ProjectObfuscationMode"]));
            }
            set
            {
                this["ProjectObfuscationMode"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ProjectFile")]
        public string ProjectIntegrationMode
        {
            get
            {
                return ((string)(this["ProjectIntegrationMode"]));
            }
            set
            {
                this["ProjectIntegrationMode"] = value;
            }
        }

        #endregion
    }
}
