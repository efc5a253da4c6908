/// <summary>
/// Reports status either as text or as an integer progress value.
/// </summary>
internal interface IStatusReporter
{
	void ReportStatus(string status);

	void ReportStatus(int progress);
}
