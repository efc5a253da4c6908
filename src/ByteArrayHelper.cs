/// <summary>
/// Compares byte arrays by content, treating two nulls as equal.
/// </summary>
static class ByteArrayHelper
{
    internal static bool AreEqual(byte[] a, byte[] b)
    {
        if (a == null && b == null)
            // Both are null.
            return true;

        bool result = false;

        // A single null array, or arrays of different length, leave result false.
        if (a != null)
        {
            if (b != null && a.Length == b.Length)
            {
                // Both are non-null and have the same length.
                // Compare their contents.
                result = true;
                // Returns at the first mismatch, so timing depends on where the arrays differ.
                for (int i = 0; i < a.Length; ++i)
                    if (a[i] != b[i])
                        return false;
            }
        }

        return result;
    }
}
