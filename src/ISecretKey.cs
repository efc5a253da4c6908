/*
 * Exposes raw key bytes and must be disposed once the key is no longer needed.
 */
using System;

internal interface ISecretKey : IDisposable
{
	byte[] GetBytes();
}
