using System;

namespace SELVARIA.Deployment.Updating.Integration.wyUpdate
{
    public abstract partial class UpdateEngine
    {
        /// <summary>
        /// The version of the assembly that holds the concrete engine; the visible run keeps one
        /// copy of the updater per version.
        /// </summary>
        Version AssemblyVersion => GetType().Assembly.GetName().Version;
    }
}
