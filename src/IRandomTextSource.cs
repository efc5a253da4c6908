/*
 * Produces a string token from a random number generator that the caller supplies.
 */
using System.Security.Cryptography;

internal interface IRandomTextSource
{
	string GenerateToken(RandomNumberGenerator random);
}
