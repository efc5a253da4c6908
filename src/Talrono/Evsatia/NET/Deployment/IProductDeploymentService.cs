namespace Talrono.Evsatia.NET.Deployment
{
    using System;

    /// <summary>
    /// A product deployment service.
    /// </summary>
    public interface IProductDeploymentService
    {
        /// <summary>
        /// Gets the deployment kind.
        /// </summary>
        ProductDeploymentKind DeploymentKind { get; }

        /// <summary>
        /// Gets the deployment ID.
        /// </summary>
        Guid DeploymentId { get; }

        /// <summary>
        /// <para>
        /// Gets the deployment path.
        /// </para>
        /// <para>
        /// The deployment path is a file system path to the product deployment.
        /// </para>
        /// </summary>
        string DeploymentPath { get; }

        /// <summary>
        /// <para>
        /// Gets the version of NuGet package.
        /// </para>
        /// <para>
        /// Returns <c>null</c> unless <see cref="DeploymentKind"/> is equal to <see cref="ProductDeploymentKind.NuGet"/>.
        /// </para>
        /// </summary>
        Version? PackageVersion { get; }

        /// <summary>
        /// <para>
        /// Determines whether the specified path is pointing to a NuGet package working directory.
        /// </para>
        /// <para>
        /// The path must be a valid NuGet package working directory which is pre-created and initialized by
        /// NuGet package itself.
        /// </para>
        /// </summary>
        /// <param name="path">The path to determine.</param>
        bool IsNuGetDeploymentPath(string path);

        /// <summary>
        /// <para>
        /// Gets the current product setup instance.
        /// </para>
        /// <para>
        /// The product setup instance is a container of product files.
        /// </para>
        /// </summary>
        IProductSetupInstance CurrentSetupInstance { get; }

        /// <summary>
        /// Gets the root product setup instance.
        /// </summary>
        IProductSetupInstance RootSetupInstance { get; }

        /// <summary>
        /// Gets the "future" product setup instance.
        /// </summary>
        /// <remarks>
        /// The property value is <c>null</c> when the future features are not enabled.
        /// </remarks>
        IProductSetupInstance? FutureSetupInstance { get; }

        /// <summary>
        /// Attempts to create a full path of the specified future product setup relative path.
        /// </summary>
        /// <param name="relativePath">
        /// The relative path.
        /// </param>
        /// <returns>
        /// A full path of the given product setup relative path, or <c>null</c> if the path cannot be resolved.
        /// </returns>
        string? TryResolveFuturePath(string relativePath);
    }
}
