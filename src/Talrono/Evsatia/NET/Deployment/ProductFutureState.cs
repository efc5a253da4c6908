namespace Talrono.Evsatia.NET.Deployment
{
    /// <summary>
    /// Specifies the future services state.
    /// </summary>
    public enum ProductFutureState
    {
        /// <summary>
        /// Future features are disabled to enforce maximum stability.
        /// </summary>
        Off = 0,

        /// <summary>
        /// Future features are enabled.
        /// </summary>
        Enabled = 1,

        /// <summary>
        /// Future features are disabled permanently.
        /// </summary>
        /// <remarks>
        /// Will have no effect until the software is reinstalled.
        /// </remarks>
        /// <seealso cref="Off"/>
        Disabled = 2
    }
}
