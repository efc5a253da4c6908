/// <summary>
/// The contract under which MEF exports the part that handles the activities of the process
/// (ActivityAggregator).
/// </summary>
internal interface ActivityHandler
{
}
