namespace Talrono.Evsatia.NET.Deployment
{
    using System;

    /// <summary>
    /// The product information service.
    /// </summary>
    public interface IProductInformationService
    {
        /// <summary>
        /// Gets the product name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the copyright information.
        /// </summary>
        string Copyright { get; }

        /// <summary>
        /// Gets the product version information.
        /// </summary>
        Version Version { get; }

        /// <summary>
        /// Gets the significant version information.
        /// </summary>
        /// <remarks>
        /// Significant version information includes a major version followed by a minor version.
        /// </remarks>
        Version SignificantVersion { get; }

        /// <summary>
        /// Gets the product informational version information.
        /// </summary>
        string InformationalVersion { get; }

        /// <summary>
        /// Gets whether the product informational version information indicated that this is a prerelease version.
        /// </summary>
        bool IsPrereleaseVersion { get; }

        /// <summary>
        /// Gets the tidy version in a form that is good for display.
        /// </summary>
        string TidyVersion { get; }
    }
}
