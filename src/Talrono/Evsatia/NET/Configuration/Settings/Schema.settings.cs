using System;
using System.Text;
using System.Configuration;

#nullable enable

namespace Talrono.Evsatia.NET.Configuration.Settings
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.2.0.0")]
    [global::System.Configuration.SettingsProviderAttribute(typeof(ProductSettingsProvider))]
    sealed class Schema :
        global::System.Configuration.ApplicationSettingsBase,
        IUpgradeableSettings, IConcurrentSettings, ISettings
    {
        static Schema instance = (Schema)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Schema());

        static Schema()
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
        public IDisposable AcquireLock() => InstanceLockProvider.AcquireScopedLock(StringTable.GetString(1667136044));

        public void InvalidateCache()
        {
            instance = (Schema)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Schema());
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
        /// Upgrades all other settings once the schema has been upgraded.
        /// </summary>
        public void PostUpgrade()
        {
            UpgradeHelper.UpgradeIfNeeded(General.GetInstance());
            UpgradeHelper.UpgradeIfNeeded(Project.GetInstance());
            UpgradeHelper.UpgradeIfNeeded(Traits.GetInstance());
            UpgradeHelper.UpgradeIfNeeded(Credentials.GetInstance());
        }
        #endregion

        /// <summary>
        /// Gets singleton instance.
        /// </summary>
        public static Schema GetInstance() => instance;
    }
}
