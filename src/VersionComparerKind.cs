/// <summary>
/// How versions are compared: by their value (exact), or lazily, where a missing part of one
/// version matches any value of the other (wildcard).
/// </summary>
enum VersionComparerKind
{
	Value = 0,
	Lazy = 1,
	Exact = Value,
	Wildcard = Lazy,
}
