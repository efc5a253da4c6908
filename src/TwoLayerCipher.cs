using System;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// Encodes text identifiers into signed, encrypted byte tokens and decodes them back.
/// </summary>
internal sealed class TwoLayerCipher
    : IDisposable
{
    /// <summary>
    /// Creates a new cipher.
    /// </summary>
    /// <param name="keySource">The source of the key material.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <param name="cprng">The cryptographic random number generator.</param>
    public TwoLayerCipher(KeySource keySource, System.Threading.CancellationToken cancellationToken, RandomNumberGenerator cprng)
    {
        // Ensure the key source is not empty.
        if (keySource.bfhi() == 0)
            throw new ArgumentException(StringTable4.airm(-662113563));

        this.cprng = cprng;

        var key = Convert.FromBase64String(StringTable4.airm(-662113634));

        using (var password = keySource.bfhj())
        {
            // Initialize the encoding algorithms.
            using (var kdf = new Rfc2898DeriveBytes((byte[])password, key, 3000))
            {
                try
                {
                    // Compound cipher
                    {
                        var algos = new SymmetricAlgorithm[5];
                        this.algos = algos;

                        for (int i = 0; i < algos.Length; i++)
                        {
                            var algo = new CascadeCipher2(new SymmetricAlgorithm[]
                            {
                                CryptoUtil.CreateAes(),
                                new DefaultCipher(),
                                new KeyedCipher()
                            });

                            algos[i] = algo;

                            cancellationToken.ThrowIfCancellationRequested();

                            algo.Key = kdf.GetBytes(algo.KeySize / 8);

                            cancellationToken.ThrowIfCancellationRequested();

                            algo.IV = kdf.GetBytes(algo.GetBlockSize() / 8);
                        }

                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    // Conceal cipher
                    concealAlgo = new EcbCipherWrapper(CryptoUtil.CreateAes()) { Key = kdf.GetBytes(32) };

                    cancellationToken.ThrowIfCancellationRequested();

                    // Token signature computer
                    signatureComputer = new KeyedHashWrapper(new HashWrapper(new MacHash(new HashProvider(), new KeyedCipher(SignatureKeyPlaceholder)), 8), kdf.GetBytes(2));

                    // Obscuration byte checksum computer
                    obscurationHasher = new MacHash(new HashProvider(), new KeyedCipher(ObscurationKeyPlaceholder));
                }
                catch
                {
                    DisposeAlgorithms();
                    throw;
                }
            }
        }
    }

    public bool GetFlag()
    {
        return obscurationEnabled;
    }

    public void SetFlag(bool value)
    {
        obscurationEnabled = value;
    }

    private byte ComputeObscurationIndex(byte[] value, CipherFlags flags)
    {
        bool obscured = (flags & CipherFlags.PlainCode) != 0;

        if (!obscured)
            obscured = GetFlag();

        if (!obscured)
        {
            var buffer = new byte[1];
            cprng.GetNonZeroBytes(buffer);
            return buffer[0];
        }
        else
        {
            byte index;

            lock (obscurationHasher)
            {
                index = obscurationHasher.ComputeHash(value)[0];
            }

            if (index == 0)
                index = 17;

            return index;
        }
    }

    public byte[] EncodeText(string checkId, CipherFlags flags)
    {
        // Convert the check ID to a binary representation.
        var buffer = idConverter.bcfj(checkId);

        // Obscure the buffer.
        buffer = Obscure(buffer, flags);

        // Pad, encode and sign the buffer.
        buffer = PadToBlockSize(buffer, 4);
        buffer = Conceal(buffer);
        buffer = AppendSignature(buffer);
        return buffer;
    }

    public string DecodeText(byte[] value)
    {
        // Verify and decode the buffer.
        value = VerifySignature(value);
        ValidateBlockSize(value, 4);
        value = Reveal(value);
        value = TrimPadding(value);

        // De-obscure the buffer.
        value = Deobscure(value);

        // Convert the binary check ID back to a string representation.
        var result = idConverter.bcfj(value);

        if (!ValidateToken(result))
            throw new InvalidDataException(StringTable4.airm(-662113409));

        return result;
    }

    public bool ValidateToken(string value)
    {
        return idConverter.blvh(value);
    }

    private byte[] Obscure(byte[] value, CipherFlags flags)
    {
        if (value.Length == 0)
            return value;

        var buffer = new byte[value.Length + 1];

        Buffer.BlockCopy(value, 0, buffer, 0, value.Length);

        var index = ComputeObscurationIndex(value, flags);

        for (int i = 0; i < value.Length; i++)
            buffer[i] ^= index;

        buffer[value.Length] = index;

        return buffer;
    }

    private byte[] Deobscure(byte[] value)
    {
        if (value.Length == 0)
            return value;

        var length = value.Length - 1;
        if (length <= 0)
            throw new ArgumentException(StringTable4.airm(-662113534), StringTable4.airm(-662113495));

        var buffer = new byte[length];

        Buffer.BlockCopy(value, 0, buffer, 0, length);

        var index = value[length];

        for (int i = 0; i < length; i++)
            buffer[i] ^= index;

        return buffer;
    }

    private byte[] AppendSignature(byte[] value)
    {
        var length = value.Length;
        if (length == 0)
            return value;

        byte index;
        lock (signatureComputer)
        {
            index = signatureComputer.ComputeHash(value)[0];
        }

        var buffer = new byte[length + 1];
        Buffer.BlockCopy(value, 0, buffer, 0, length);
        buffer[length] = index;

        return buffer;
    }

    private byte[] VerifySignature(byte[] value)
    {
        if (value.Length == 0)
            return value;

        var length = value.Length - 1;
        if (length <= 0)
            throw new ArgumentException(StringTable4.airm(-662113534), StringTable4.airm(-662113498));

        var received = value[length];

        byte computed;
        lock (signatureComputer)
        {
            computed = signatureComputer.ComputeHash(value, 0, length)[0];
        }

        if (computed != received)
            throw new Exception(StringTable4.airm(-662110567));

        var buffer = new byte[length];
        Buffer.BlockCopy(value, 0, buffer, 0, length);
        return buffer;
    }

    private static byte[] PadToBlockSize(byte[] value, int blockSize)
    {
        if (value == null || value.Length == 0)
            throw new ArgumentException(StringTable4.airm(-662113485), StringTable4.airm(-662113303));

        if (value.Length % blockSize != 0)
        {
            var buffer = new byte[(value.Length + blockSize - 1) & ~(blockSize - 1)];
            Buffer.BlockCopy(value, 0, buffer, 0, value.Length);
            return buffer;
        }
        else
        {
            return value;
        }
    }

    private static void ValidateBlockSize(byte[] value, int blockSize)
    {
        if (value == null || value.Length == 0)
            throw new ArgumentException(StringTable4.airm(-662113485), StringTable4.airm(-662113306));

        if (value.Length % blockSize != 0)
            throw new ArgumentException(StringTable4.airm(-662113293), StringTable4.airm(-662113377));
    }

    private static byte[] TrimPadding(byte[] value)
    {
        int end = value.Length;
        while (true)
        {
            if (value[end - 1] == 0)
            {
                end -= 1;

                if (end != 0)
                    continue;

                throw new ArgumentException(StringTable4.airm(-662113293), StringTable4.airm(-662113388));
            }
            else
            {
                break;
            }
        }

        var buffer = new byte[end];
        Buffer.BlockCopy(value, 0, buffer, 0, end);
        return buffer;
    }

    private byte[] TransformCascade(byte[] value, bool encrypt)
    {
        if (encrypt)
        {
            foreach (var algoItem in algos)
            {
                var algo = algoItem;

                if (encrypt)
                {
                    using (var encryptor = algo.CreateEncryptor())
                    {
                        value = encryptor.TransformFinalBlock(value, 0, value.Length);
                    }
                }
                else
                {
                    using (var decryptor = algo.CreateDecryptor())
                    {
                        value = decryptor.TransformFinalBlock(value, 0, value.Length);
                    }
                }

                encrypt = !encrypt;
            }
        }
        else
        {
            for (int i = algos.Length - 1; i >= 0; i--)
            {
                var algo = algos[i];

                if (encrypt)
                {
                    using (var encryptor = algo.CreateEncryptor())
                    {
                        value = encryptor.TransformFinalBlock(value, 0, value.Length);
                    }
                }
                else
                {
                    using (var decryptor = algo.CreateDecryptor())
                    {
                        value = decryptor.TransformFinalBlock(value, 0, value.Length);
                    }
                }

                encrypt = !encrypt;
            }
        }

        return value;
    }

    private byte[] Conceal(byte[] value)
    {
        var ms = new MemoryStream();
        using (var cs = new CryptoStream(ms, concealAlgo.CreateEncryptor(), CryptoStreamMode.Write))
        {
            cs.Write(value, 0, value.Length);
        }

        value = ms.ToArray();
        value = TransformCascade(value, true);
        return value;
    }

    private byte[] Reveal(byte[] value)
    {
        value = TransformCascade(value, false);

        var ms = new MemoryStream();
        using (var cs = new CryptoStream(ms, concealAlgo.CreateDecryptor(), CryptoStreamMode.Write))
        {
            cs.Write(value, 0, value.Length);
        }

        value = ms.ToArray();
        return value;
    }

    private void DisposeAlgorithms()
    {
        (signatureComputer as IDisposable)?.Dispose();
        (obscurationHasher as IDisposable)?.Dispose();

        if (algos != null)
        {
            foreach (var algo in algos)
                (algo as IDisposable)?.Dispose();
        }

        (concealAlgo as IDisposable)?.Dispose();
    }

    public void Dispose()
    {
        DisposeAlgorithms();
    }

    private static readonly byte[] SignatureKeyPlaceholder = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    private static readonly byte[] ObscurationKeyPlaceholder = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    private bool obscurationEnabled;

    private readonly RandomNumberGenerator cprng;
    
    private readonly CompactStringCodec idConverter = new CompactStringCodec();

    private KeyedHashAlgorithm signatureComputer;
    private HashAlgorithm obscurationHasher;

    private SymmetricAlgorithm[] algos;
    private SymmetricAlgorithm concealAlgo;
}
