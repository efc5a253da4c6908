/*
 * Disposable crypto helper: creates secret keys, encrypts with an ISecretKey but decrypts with raw
 * key bytes, writes name/value headers, opens a store.
 */
using System;
using System.IO;
using System.Security.Cryptography;

internal interface ISigner : IDisposable
{
	IHandler OpenStore();

	void WriteHeader(TextWriter writer, string name, string value);

	ISecretKey CreateKey(RandomNumberGenerator random);

	ISecretKey CreateKeyAlt(RandomNumberGenerator random);

	byte[] Encrypt(ISecretKey key, byte[] data);

	byte[] Decrypt(byte[] key, byte[] data);
}
