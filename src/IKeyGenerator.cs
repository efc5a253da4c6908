/*
 * Disposable generator that makes a key string from a name, flags and a random source.
 */
using System;
using System.Security.Cryptography;

internal interface IKeyGenerator : IDisposable
{
	ILicenseCheck2 GetValidator();

	string GenerateKey(string name, CipherFlags flags, RandomNumberGenerator random);
}
