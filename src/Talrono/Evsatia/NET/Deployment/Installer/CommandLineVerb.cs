namespace Talrono.Evsatia.NET.Deployment.Installer
{
    /// <summary>
    /// The verbs of the installer (the value of its <c>Verb</c> parameter).
    /// </summary>
    static class CommandLineVerb
    {
        public const string Install = "Install";
        public const string Uninstall = "Uninstall";
        public const string Upgrade = "Upgrade";
        public const string Rollback = "Rollback";
    }
}
