namespace Talrono.Evsatia.NET.Deployment.Installer
{
    /// <summary>
    /// Registry paths of the earlier installations: the system's uninstall entries (followed by a
    /// package code) and the product's own per-user uninstall key.
    /// </summary>
    static class LegacyRegistryPath
    {
        public const string AppPathsCU = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        public const string Uninstall = @"Software\Talrono\Evsatia.NET\Uninstall";
    }
}
