/// <summary>
/// Hash choice, where None (0) and Unknown come before SHA-1, SHA-256 and SHA-384.
/// </summary>
internal enum HashAlgorithmKind
{
	None,
	Unknown,
	Sha1,
	Sha256,
	Sha384
}
