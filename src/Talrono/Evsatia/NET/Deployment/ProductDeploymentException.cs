namespace Talrono.Evsatia.NET.Deployment
{
    using System;

    /// <summary>
    /// The base class for exceptions that can arise during the product deployment.
    /// </summary>
    public class ProductDeploymentException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductDeploymentException"/> class.
        /// </summary>
        public ProductDeploymentException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductDeploymentException"/> class.
        /// </summary>
        /// <param name="message">
        /// The text message.
        /// </param>
        public ProductDeploymentException(string? message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductDeploymentException"/> class.
        /// </summary>
        /// <param name="message">
        /// The text message.
        /// </param>
        /// <param name="innerException">
        /// The inner exception, or <c>null</c> if none is available.
        /// </param>
        public ProductDeploymentException(string? message, Exception? innerException) : base(message, innerException)
        {
        }
    }
}
