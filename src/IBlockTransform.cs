/*
 * Reports block and key size and transforms an input byte range into an output buffer.
 */
using System.Security.Cryptography;

internal interface IBlockTransform
{
	int GetBlockSize();

	int GetKeySize();

	int Transform(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random);
}
