/// <summary>
/// Holds one ICesWriter that can't be reassigned after construction.
/// </summary>
internal sealed class ServiceHolder
{
	private readonly ICesWriter writer;
}
