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

    /// <summary>
    /// A row number out of range for its table.
    /// </summary>
    public static void ThrowBadImageToken(ErrorCode table, int value)
    {
        throw new BadImageFormatException();
    }
}
