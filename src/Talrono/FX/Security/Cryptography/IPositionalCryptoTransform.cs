using System;
using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// Defines an extended interface for symmetric transforms that have a random
    /// access to the underlying stream. Random access is implemented usin the 
    /// predictable recalculation of initialization vector (IV) to the current
    /// cryptographically data block offset.
    /// </summary>
    public interface IPositionalCryptoTransform : ICryptoTransform
    {
        /// <summary>
        /// Gets or sets the current position of the underlying cryptographically transform
        /// in bytes relative to the beginning of the underlying stream.
        /// </summary>
        long Position { get; set; }
    }
}
