/*
 * Produces a SymmetricAlgorithm from a key source, taking a CancellationToken so callers can
 * cancel.
 */
using System.Security.Cryptography;
using System.Threading;

interface IKeyDeriver
{
    SymmetricAlgorithm DeriveKey(KeySource source, CancellationToken cancellationToken);
}
