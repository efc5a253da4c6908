namespace Talrono.Evsatia.NET.Deployment.Installer
{
    /// <summary>
    /// The fixed names of the installer: its parameters, files, folders, registry names and the
    /// commands it hands to the product's tools.
    /// </summary>
    static class Literals
    {
        // Parameters (ProductInstaller.Parameters).
        public const string VerbParameter = "Verb";
        public const string ScopeParameter = "Scope";
        public const string RemovingParameter = "Removing";
        public const string MachineScope = "Machine";

        // Trace and data folders, under the temporary folder (and the common data folder).
        public const string DeploymentDirectory = "Evsatia.NET Deployment";
        public const string DeploymentTraceDirectory = "Trace";
        public const string DeploymentTrace = "Installer.log";
        public const string InstallerCacheDirectory = "Installer Cache";
        public const string ProductIdFolderFormat = "N";
        public const string PackageCodeFormat = "B";

        // Files of the installation.
        public const string InstallUtilityName = "Evsatia.NET.Setup.exe";
        public const string SettingsFileName = "Evsatia.NET.Configure.exe";
        public const string PackageLegacyFileName = "Evsatia.NET.Legacy.dll";
        public const string MarkerFileName = "Evsatia.NET.Portable";
        public const string StateFileName = "Evsatia.NET.State";
        public const string CsidLnkDirectory = "Shortcuts";
        public const string ShortcutFileName = "Evsatia.NET Prune Utility.lnk";
        public const string PruneUtilityCaption = "Evsatia.NET Prune Utility";

        // Commands for the settings tool and the installation utility: /Install /exclude:"a;b".
        public const string CommandPrefix = "/";
        public const string CommandSuffix = "";
        public const string ExclusionPrefix = " /exclude:\"";
        public const string ExclusionSeparator = ";";
        public const string Quote = "\"";

        // Script lines for the release tool, which sets up and releases the data folder.
        public const string DataFolderInitPrefix = "Initialize-EvsatiaDataFolder -Path ";
        public const string DataFolderReleasePrefix = "Remove-EvsatiaDataFolder -Path ";
        public const string DataFolderArgumentSuffix = "";

        // Registry and system names.
        public const string ComponentReferences = "Evsatia.NET";
        public const string SetupServiceKey = "SetupService";
        public const string InstalledAppPathKeyName = "DisplayVersion";
        public const string SettingChangeArea = "Environment";
        public const string ProcessName = "Evsatia.NET.Agent";
        public const string OverrideArchitectureEnvVar = "EVSATIA_ARCHITECTURE";
        public const string OverrideArchitectureValue = "ARM64";
    }
}
