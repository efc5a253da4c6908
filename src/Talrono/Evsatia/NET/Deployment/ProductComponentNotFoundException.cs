namespace Talrono.Evsatia.NET.Deployment
{
    using System;

    /// <summary>
    /// The exception that is thrown when a product component is not found.
    /// </summary>
    public sealed class ProductComponentNotFoundException : ProductDeploymentException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductComponentNotFoundException"/> class.
        /// </summary>
        public ProductComponentNotFoundException() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductComponentNotFoundException"/> class.
        /// </summary>
        /// <param name="componentName">
        /// The name of the product component that is not found.
        /// </param>
        public ProductComponentNotFoundException(string? componentName) :
            this(CreateDefaultMessage(componentName), componentName)
        {
        }

        /// <summary>
        /// Without a component name the message omits the quoted name.
        /// </summary>
        static string CreateDefaultMessage(string? componentName)
        {
            return
                componentName == null ?
                "Product component is not found." :
                string.Format("Product component \"{0}\" is not found.", componentName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductComponentNotFoundException"/> class.
        /// </summary>
        /// <param name="message">
        /// The text message.
        /// </param>
        /// <param name="componentName">
        /// The name of the product component that is not found.
        /// </param>
        public ProductComponentNotFoundException(string? message, string? componentName) :
            this(message, componentName, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductComponentNotFoundException"/> class.
        /// </summary>
        /// <param name="message">
        /// The text message.
        /// </param>
        /// <param name="innerException">
        /// The inner exception, or <c>null</c> if none is available.
        /// </param>
        public ProductComponentNotFoundException(string? message, Exception? innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductComponentNotFoundException"/> class.
        /// </summary>
        /// <param name="message">
        /// The text message.
        /// </param>
        /// <param name="componentName">
        /// The name of the product component that is not found.
        /// </param>
        /// <param name="innerException">
        /// The inner exception, or <c>null</c> if none is available.
        /// </param>
        public ProductComponentNotFoundException(string? message, string? componentName, Exception? innerException) : base(message, innerException)
        {
            // The component name is kept apart from the message so callers can read it even when
            // the message is custom.
            this.componentName = componentName;
        }

        readonly string? componentName;

        /// <summary>
        /// Gets the name of the product component that is not found.
        /// </summary>
        public string? ComponentName => componentName;
    }
}
