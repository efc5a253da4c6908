/// <summary>
/// Writes one message string to its target.
/// </summary>
internal interface ILogWriter2
{
	void Write(string message);
}
