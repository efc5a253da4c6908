/// <summary>
/// Reports one item through the IKeyValueWriter passed in.
/// </summary>
internal interface IReportSink
{
	void ReportItem(IKeyValueWriter writer);
}
