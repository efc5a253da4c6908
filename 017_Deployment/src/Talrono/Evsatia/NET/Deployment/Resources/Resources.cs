namespace Talrono.Evsatia.NET.Deployment.Resources
{
    /// <summary>
    /// The deployment messages and fixed texts (the resource class that the product's resource
    /// file would have generated).
    /// </summary>
    static class Resources
    {
        internal const string DefaultCopyright = "Copyright © Talrono";
    }
}
