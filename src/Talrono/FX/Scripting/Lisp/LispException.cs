using System;

namespace Talrono.FX.Scripting.Lisp
{
    /// <summary>
    /// The exception that is thrown when a Lisp program fails.
    /// </summary>
    [Serializable]
    public class LispException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LispException"/> class with a message.
        /// </summary>
        public LispException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LispException"/> class with a message and
        /// the exception that caused it.
        /// </summary>
        public LispException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
