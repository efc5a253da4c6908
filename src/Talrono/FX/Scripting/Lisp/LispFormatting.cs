namespace Talrono.FX.Scripting.Lisp
{
    /// <summary>
    /// The message formats of the Lisp errors.
    /// </summary>
    static class LispFormatting
    {
        public static string GetSyntaxErrorFormat() => "Invalid use of \"{0}\".";

        public static string GetUndefinedSymbolFormat() => "Symbol \"{0}\" is not defined.";

        public static string NameNotAttachedToEnvironment() => "Variable \"{0}\" is not defined.";
    }
}
