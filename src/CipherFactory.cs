/*
 * Checks cipher settings and returns the given transform unchanged. It accepts only ECB mode
 * without padding and throws NotImplementedException for any other mode or padding.
 */
#nullable enable

using System;
using System.Security.Cryptography;

static class CipherFactory
{
    public static ICryptoTransform CreateTransform(
        ICryptoTransform self,
        byte[]? key,
        CipherMode cipherMode,
        int blockSize,
        PaddingMode paddingMode)
    {
        if (cipherMode != CipherMode.ECB)
            throw new NotImplementedException($"CipherMode of value '{cipherMode}' is not implemented.");

        if (paddingMode != PaddingMode.None)
            throw new NotImplementedException($"PaddingMode of value '{paddingMode}' is not implemented.");

        return self;
    }
}
