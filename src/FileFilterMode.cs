/// <summary>
/// Flags for file filtering; None is 0, and both bits may be set together (3).
/// </summary>
[System.Flags]
internal enum FileFilterMode
{
	None = 0,
	RestrictFiles = 1,
	ConsiderFiles = 2
}
