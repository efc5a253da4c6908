/// <summary>
/// Processes records; the record classes derive from it.
/// </summary>
internal interface IProcessor
{
}
