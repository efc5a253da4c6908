using System;
using System.Collections.Generic;

namespace Talrono.FX.Scripting.Lisp
{
    /// <summary>
    /// The names of the special forms, which the evaluator handles itself.
    /// </summary>
    static class ReservedNames
    {
        public const string Quote = "quote";
        public const string If = "if";
        public const string Define = "define";
        public const string Set = "set!";
        public const string Lambda = "lambda";
        public const string Progn = "progn";
        public const string Defined = "defined?";

        /// <summary>
        /// The quasiquote forms are named by the hidden strings the evaluator compares against.
        /// </summary>
        public static string Quasiquote => ResourceStrings.GetString(-1465055762);
        public static string Unquote => ResourceStrings.GetString(-1465055817);
        public static string UnquoteSplicing => ResourceStrings.GetString(-1465055831);

        static readonly HashSet<string> Names = new HashSet<string>(StringComparer.Ordinal)
        {
            Quote, If, Define, Set, Lambda, Progn, Defined, Quasiquote,
            ReservedSymbols.ReservedSymbol1.GetName(),
            ReservedSymbols.ReservedSymbol2.GetName(),
            ReservedSymbols.ReservedSymbol3.GetName(),
            ReservedSymbols.ReservedSymbol4.GetName(),
            ReservedSymbols.ReservedSymbol5.GetName(),
        };

        public static bool IsReserved(string name) => name != null && Names.Contains(name);
    }
}
