/*
 * Throws SwitchExpressionException carrying the value that no switch arm handled.
 */
using System.Runtime.CompilerServices;

internal sealed class SwitchGuard
{
    internal static void ThrowUnmatched(object value)
    {
        throw new SwitchExpressionException(value);
    }
}
