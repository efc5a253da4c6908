/// <summary>
/// Flag bits naming where a value may come from; they combine with OR.
/// </summary>
[System.Flags]
internal enum ValueSources
{
	None = 0,
	Environment = 1,
	Process = 2,
	Host = 4,
	Path = 8
}
