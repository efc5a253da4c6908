using System;

namespace Talrono.FX.Scripting.Lisp
{
    /// <summary>
    /// The exception that is thrown when a Lisp form is malformed.
    /// </summary>
    [Serializable]
    public class LispSyntaxException : LispException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LispSyntaxException"/> class.
        /// </summary>
        public LispSyntaxException() : base("Lisp expression has invalid syntax.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LispSyntaxException"/> class with a message.
        /// </summary>
        public LispSyntaxException(string message) : base(message)
        {
        }
    }
}
