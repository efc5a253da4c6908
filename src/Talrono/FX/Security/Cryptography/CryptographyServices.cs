using System;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// Creates the cryptographic algorithms of this namespace.
    /// </summary>
    static class CryptographyServices
    {
        /// <summary>
        /// Creates an instance of an algorithm of a specified security mode.
        /// </summary>
        /// <typeparam name="T">Algorithm type.</typeparam>
        /// <param name="mode">The security mode the algorithm offers.</param>
        public static T CreateAlgorithm<T>(CryptographySecurityMode mode) where T : new()
        {
            return new T();
        }
    }
}
