/*
 * Holds one random byte drawn from a caller's generator, exposed as the same array through both
 * Bytes and GetBytes.
 */
using System;
using System.Security.Cryptography;

sealed class RandomKeyToken : ISecretKey, IDisposable
{
    public byte[] Bytes => m_Bytes;
    byte[] m_Bytes;

    public byte[] GetBytes() => m_Bytes;

    internal static RandomKeyToken Generate(RandomNumberGenerator rng)
    {
        var saltBytes = new byte[1];

        // GetNonZeroBytes excludes 0 and the loop redraws on 255, so the byte always lies in 1 to
        // 254.
        do
        {
            rng.GetNonZeroBytes(saltBytes);
        }
        while (saltBytes[0] == 255);

        return new RandomKeyToken
        {
            m_Bytes = saltBytes
        };
    }

    public void Dispose()
    {
    }
}
