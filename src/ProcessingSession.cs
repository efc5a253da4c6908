/*
 * Holds one cipher context, keyed once at construction from CryptoSettings, and streams data from
 * an input stream to an output stream through it in decrypt mode. A transform result other than
 * the success code raises InvalidOperationException.
 */
using System;
using System.IO;

sealed class ProcessingSession : IDisposable
{
    public ProcessingSession(CryptoSettings keyGravity)
    {
        if (keyGravity is null)
            throw new ArgumentNullException(nameof(keyGravity));

        m_Cipher = new Streams.CipherContext();
        // Every later Process call reuses this same keyed context.
        m_Cipher.SetKey(keyGravity.GetKeyBytes());
    }

    public void Dispose()
    {
        // Finish is called with the same decrypt and complete flags that Process uses.
        m_Cipher.Finish(Streams.CipherFlags.Decrypt, Streams.CipherFlags.Complete);
    }

    public void Process(Stream i, Stream output)
    {
        var result = m_Cipher.Transform(
            new StreamSink(output),
            new StreamChunkSource(i),
            null,
            Streams.CipherFlags.Decrypt,
            Streams.CipherFlags.Complete);

        if (result != Streams.GetSuccessCode())
            throw new InvalidOperationException();
    }

    readonly Streams.CipherContext m_Cipher;
}
