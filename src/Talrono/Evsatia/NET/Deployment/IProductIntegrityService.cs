namespace Talrono.Evsatia.NET.Deployment
{
    /// <summary>
    /// The product integrity service.
    /// </summary>
    public interface IProductIntegrityService
    {
        /// <summary>
        /// Verifies if the executable is consistent.
        /// </summary>
        /// <param name="filePath">The executable path.</param>
        /// <returns>
        /// <see langword="true"/> if the specified executable is consistent, otherwise, <see langword="false"/>.
        /// </returns>
        bool VerifyExecutable(string filePath);
    }
}
