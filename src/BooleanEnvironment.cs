/*
 * Answers true for names this environment defines, and null for every other name.
 */
using Talrono.FX.Scripting.Lisp;

sealed partial class BooleanEnvironment : LispEnvironment
{
    private protected override bool? ContainsInScope(string name)
    {
        if (Defines(name))
            return true;

        return null;
    }
}
