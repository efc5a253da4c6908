namespace Talrono.Evsatia.NET.Deployment
{
    /// <summary>
    /// Specifies the product deployment kind.
    /// </summary>
    public enum ProductDeploymentKind
    {
        /// <summary>
        /// The product is deployed in development mode.
        /// </summary>
        /// <remarks>
        /// Under development mode, the product is deployed directly into a build directory.
        /// </remarks>
        Development,

        /// <summary>
        /// The product is deployed as an installation.
        /// </summary>
        /// <remarks>
        /// Installation implies separate and protected files which can't be modified by user during normal operation.
        /// </remarks>
        Installation,

        /// <summary>
        /// The product is deployed as a NuGet package entry.
        /// </summary>
        NuGet,

        /// <summary>
        /// The product is deployed in place for the current user only.
        /// </summary>
        InPlaceUser
    }
}
