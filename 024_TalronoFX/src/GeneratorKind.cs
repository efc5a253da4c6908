/// <summary>
/// The kind of random number source a generator draws from.
/// </summary>
enum GeneratorKind
{
	Cryptographic,
}
