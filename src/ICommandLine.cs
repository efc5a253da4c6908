/// <summary>
/// Sets one argument and counts how many given arguments match a pattern.
/// </summary>
internal interface ICommandLine
{
	void SetArgument(string argument);

	int CountMatches(string pattern, string[] arguments);
}
