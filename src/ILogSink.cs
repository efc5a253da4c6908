/// <summary>
/// Receives one message string to report.
/// </summary>
internal interface ILogSink
{
	void Report(string message);
}
