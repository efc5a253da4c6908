/*
 * Each call returns a new SHA-256 hash algorithm instance.
 */
using System.Security.Cryptography;

namespace Talrono.Evsatia.NET.Ceip
{
    public static class CeipCryptographyServices
    {
        public static HashAlgorithm CreateHashAlgorithm() => SHA256.Create();
    }
}
