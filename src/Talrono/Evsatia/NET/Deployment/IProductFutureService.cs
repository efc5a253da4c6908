namespace Talrono.Evsatia.NET.Deployment
{
    /// <summary>
    /// The product future service.
    /// </summary>
    public interface IProductFutureService
    {
        /// <summary>
        /// Determines whether the future features of the product are enabled.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets the future services state.
        /// </summary>
        ProductFutureState State { get; }
    }
}
