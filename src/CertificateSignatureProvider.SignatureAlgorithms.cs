/*
 * Collects the certificates stored in a file and reports, for each one that passes
 * Predicates.IsCandidate, which hash its signature algorithm uses. The import happens lazily, only
 * when the returned sequence is first enumerated.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

#nullable enable

[Export(typeof(IAtomSet))]
sealed partial class CertificateSignatureProvider : IAtomSet
{
    static IEnumerable<HashAlgorithmKind> EnumerateSignatureAlgorithms(string fileName)
    {
        var certificates = new X509Certificate2Collection();
        try
        {
            certificates.Import(fileName);
        }
        catch (CryptographicException)
        {
            // A file that cannot be imported as certificates gives an empty sequence rather than
            // an error, but other exception types still propagate to the caller.
            yield break;
        }

        foreach (var cert in certificates.Cast<X509Certificate2>().Where(Predicates.IsCandidate))
        {
            var algorithm = cert.SignatureAlgorithm.Value;
            // Each candidate yields exactly one value, and any OID that matches none of the three
            // constants maps to Unknown.
            if (algorithm == Oids.Sha1Rsa)
                yield return HashAlgorithmKind.Sha1;
            else if (algorithm == Oids.Sha256Rsa)
                yield return HashAlgorithmKind.Sha256;
            else if (algorithm == Oids.Sha384Rsa)
                yield return HashAlgorithmKind.Sha384;
            else
                yield return HashAlgorithmKind.Unknown;
        }
    }
}
