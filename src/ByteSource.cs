using System;

/// <summary>
/// Where the bytes of an image come from: a file range or a region of memory.
/// </summary>
abstract class ByteSource : IDisposable
{
    /// <summary>
    /// Opens the bytes as an image that can be read by position.
    /// </summary>
    public abstract AssemblyImage OpenImage();

    public virtual void Dispose()
    {
    }
}
