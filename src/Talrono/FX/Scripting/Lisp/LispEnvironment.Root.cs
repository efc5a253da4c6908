namespace Talrono.FX.Scripting.Lisp
{
    public partial class LispEnvironment
    {
        /// <summary>
        /// Initializes a new root environment, with no parent.
        /// </summary>
        public LispEnvironment()
            : this(null)
        {
        }

        sealed partial class FunctionDefinition
        {
            /// <summary>
            /// Evaluates the source text of the function in the environment that defined it.
            /// </summary>
            public object Evaluate()
            {
                return LispRepl.EvaluateText(Expression, Environment);
            }
        }
    }
}
