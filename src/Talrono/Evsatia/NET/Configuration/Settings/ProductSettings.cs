#nullable enable

namespace Talrono.Evsatia.NET.Configuration.Settings
{
    /// <summary>
    /// A set of settings of <b>Evsatia.NET</b> product.
    /// </summary>
    public static class ProductSettings
    {
        /// <summary>
        /// Gets the general settings.
        /// </summary>
        public static IGeneralSettings General
        {
            get
            {
                var r = Talrono.Evsatia.NET.Configuration.Settings.General.GetInstance();
                // Only the General getter migrates, and only when its own upgrade ran; the schema
                // upgrade then upgrades every other settings group.
                if (UpgradeHelper.UpgradeIfNeeded(r))
                    Migrate();
                return r;
            }
        }

        /// <summary>
        /// Gets the project settings.
        /// </summary>
        public static IProjectSettings Project
        {
            get
            {
                var r = Talrono.Evsatia.NET.Configuration.Settings.Project.GetInstance();
                // Upgrades this group alone on first access; errors during the upgrade are traced,
                // not thrown.
                UpgradeHelper.UpgradeIfNeeded(r);
                return r;
            }
        }

        /// <summary>
        /// Gets the traits settings.
        /// </summary>
        public static ITraitsSettings Traits
        {
            get
            {
                var r = Talrono.Evsatia.NET.Configuration.Settings.Traits.GetInstance();
                UpgradeHelper.UpgradeIfNeeded(r);
                return r;
            }
        }

        /// <summary>
        /// Gets the credentials settings.
        /// </summary>
        public static ICredentialsSettings Credentials
        {
            get
            {
                var r = Talrono.Evsatia.NET.Configuration.Settings.Credentials.GetInstance();
                UpgradeHelper.UpgradeIfNeeded(r);
                return r;
            }
        }

        /// <summary>
        /// Migrates all settings.
        /// This method does nothing if settings are up to date.
        /// Force-migrates all settings otherwise.
        /// </summary>
        public static void Migrate()
        {
            // Upgrading the schema triggers PostUpgrade, which upgrades General, Project, Traits
            // and Credentials in turn; each group upgrades at most once per process because
            // Upgraded is set after the first check.
            UpgradeHelper.UpgradeIfNeeded(Schema.GetInstance());
        }
    }
}
