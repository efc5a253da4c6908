using System;

/// <summary>
/// The errors that metadata handles raise.
/// </summary>
internal static class ThrowHelper
{
    /// <summary>
    /// A row number that does not fit a token of the table.
    /// </summary>
    public static void ThrowRowOutOfRange(AttributeTarget table, int row)
    {
        throw new ArgumentOutOfRangeException(nameof(row), row, "The row does not fit a token of table " + table + ".");
    }

    /// <summary>
    /// A token of another table cast to a handle of this one.
    /// </summary>
    public static void ThrowTableMismatch()
    {
        throw new InvalidCastException("The token belongs to another table.");
    }

    /// <summary>
    /// An index outside a range of tokens.
    /// </summary>
    public static void ThrowArgumentOutOfRange()
    {
        throw new ArgumentOutOfRangeException("index");
    }
}
