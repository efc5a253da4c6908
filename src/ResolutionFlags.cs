/// <summary>
/// Resolution state bits that combine with OR; None is 0.
/// </summary>
[System.Flags]
internal enum ResolutionFlags
{
	None = 0,
	ExpandedByMask = 1,
	Discarded = 2,
	Resolved = 4,
	Exclude = 8
}
