using System;

/// <summary>
/// How a key is generated (IKeyGenerator) and a value obscured (TwoLayerCipher): PlainCode obscures
/// it.
/// </summary>
[Flags]
internal enum CipherFlags
{
    None = 0,
    PlainCode = 1
}
