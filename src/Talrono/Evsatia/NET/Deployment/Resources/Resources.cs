namespace Talrono.Evsatia.NET.Deployment.Resources
{
    /// <summary>
    /// The deployment messages and fixed texts (the resource class that the product's resource
    /// file would have generated).
    /// </summary>
    static class Resources
    {
        internal const string DefaultCopyright = "Copyright © Talrono";

        internal const string RegistryWriter_RootKeyPath = @"SOFTWARE\Talrono\Evsatia.NET";

        internal const string ExternalCommand_StartFailure_Fmt = "Unable to start \"{0}\".";

        internal const string ExternalCommand_ErrorPrefix = "error: ";

        internal const string ExternalCommand_DetailsSeparator = ": ";

        internal const string ExternalCommand_MessageSuffix = ".";

        internal const string RelativeToolPath_Kind = "Relative";

        internal const string RelativeToolPath_DisplayName = "Evsatia.NET tools";

        internal const string NetFx_x86AssumptionFailure_Fmt = "The .NET Framework was assumed to run on {0}, which it does not.";
    }
}
