/// <summary>
/// Number flags; None is 0 and Fractional is the single bit 1.
/// </summary>
[System.Flags]
internal enum NumberFlags
{
	None = 0,
	Fractional = 1
}
