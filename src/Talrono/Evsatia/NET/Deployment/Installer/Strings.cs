namespace Talrono.Evsatia.NET.Deployment.Installer
{
    /// <summary>
    /// The installer's trace messages.
    /// </summary>
    static class Strings
    {
        public const string InstallPackage = "Install package \"{0}\": {1}.";
        public const string InstallPackageDoesNotExist = "Install package \"{0}\" does not exist.";
    }
}
