using System.Collections;

/// <summary>
/// Helpers over bit arrays.
/// </summary>
static class BitArrayUtil
{
    /// <summary>
    /// The number of set bits.
    /// </summary>
    public static int GetTrueCount(BitArray bits)
    {
        int count = 0;
        for (int i = 0; i < bits.Length; i++)
        {
            if (bits[i])
                count++;
        }
        return count;
    }
}
