using System;

/// <summary>
/// Throws the exceptions of the typed codes, so that their conversions stay one line.
/// </summary>
internal static class ErrorThrower
{
    /// <summary>
    /// A code was converted from a packed code of another kind.
    /// </summary>
    public static void ThrowInvalidCast()
    {
        throw new InvalidCastException();
    }
}
