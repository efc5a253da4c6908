namespace Talrono.Evsatia.NET.Deployment
{
    /// <summary>
    /// The setup instance of the product tools.
    /// </summary>
    /// <see cref="IProductDeploymentService.CurrentSetupInstance"/>
    /// <seealso cref="IProductDeploymentService.RootSetupInstance"/>
    /// <seealso cref="IProductDeploymentService.FutureSetupInstance"/>
    public interface IProductSetupInstance
    {
        /// <summary>
        /// Gets the installation path of the product tools, or <c>null</c> if path is not available.
        /// </summary>
        string? InstallationPath { get; }

        /// <summary>
        /// Gets the path where the product is installed.
        /// </summary>
        string ProductPath { get; }

        /// <summary>
        /// Calculates the absolute path from the specified relative path.
        /// </summary>
        /// <param name="relativePath">The relative path to resolve.</param>
        /// <returns>The absolute path, or <c>null</c> if path is not available.</returns>
        string? ResolvePath(string relativePath);

        /// <summary>
        /// Gets the parent setup instance.
        /// </summary>
        IProductSetupInstance? ParentInstance { get; }
    }
}
