/*
 * Creates AES instances and random byte buffers, and compares byte arrays.
 */
#nullable enable

using System.Security.Cryptography;

static class CryptoUtil
{
    public static SymmetricAlgorithm CreateAes() => Aes.Create();

    public static byte[] CreateRandomBytes(int size)
    {
        byte[] buffer = new byte[size];
        // No byte in the result is zero.
        Rng.GetNonZeroBytes(buffer);
        return buffer;
    }

    static RandomNumberGenerator Rng
    {
        get
        {
            // The generator is created lazily without a lock, so two first calls at the same
            // moment may each create one.
            var result = s_RandomNumberGenerator;
            if (result is null)
                s_RandomNumberGenerator = result = RandomNumberGenerator.Create();
            return result;
        }
    }

    static RandomNumberGenerator? s_RandomNumberGenerator;

    public static bool FixedTimeEquals(byte[]? first, byte[]? second)
    {
        // The same reference, including both null, counts as equal.
        if (first == second)
            return true;
        if (first == null || second == null)
            return false;
        if (first.Length != second.Length)
            return false;

        // Every byte pair is visited even after a mismatch; for example, 0x0F against 0x0E gives
        // XOR 0x01, and diff then stays nonzero.
        int diff = 0;
        for (int i = 0; i != first.Length; ++i)
        {
            diff |= first[i] ^ second[i];
        }

        return diff == 0;
    }
}
